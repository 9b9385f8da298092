#!/usr/bin/env node
// STAND-IN for the LRCLIB lyrics service, for test machines only (it is not part of Rendara, and it is not LRCLIB).
// It answers what Rendara's Lyrics asks, on 127.0.0.1 only, from the lyrics files in a folder:
//   node stubs/lrclib.js <folder> [port]      (no port: a free one; the first line printed is the address)
// Each <folder>/*.json file is one track in LRCLIB's own form:
//   {"trackName","artistName","albumName","duration","instrumental","plainLyrics","syncedLyrics"}
// The files are read at every request, so a test can add or remove them while it runs. Point Rendara at it with
// RENDARA_LYRICS_URL=http://127.0.0.1:<port>/
//   GET /api/get?track_name&artist_name[&album_name][&duration]  -> the track (names match without case; a given
//       album must match; a given duration must be within 2 s), else 404 in LRCLIB's error form
//   GET /api/search?track_name&artist_name                        -> the tracks whose names contain the words
'use strict';
const fs = require('fs');
const http = require('http');
const path = require('path');

const [dir, port] = process.argv.slice(2);
if (!dir) { process.stderr.write('usage: node lrclib.js <folder> [port]\n'); process.exit(2); }

function tracks() {
  return fs.readdirSync(dir).filter((f) => f.endsWith('.json'))
    .map((f, i) => ({ id: i + 1, ...JSON.parse(fs.readFileSync(path.join(dir, f), 'utf8')) }));
}

const low = (s) => String(s ?? '').trim().toLowerCase();

function get(q) {
  return tracks().find((t) => low(t.trackName) === low(q.get('track_name')) && low(t.artistName) === low(q.get('artist_name'))
    && (!q.get('album_name') || low(t.albumName) === low(q.get('album_name')))
    && (!q.get('duration') || t.duration == null || Math.abs(Number(t.duration) - Number(q.get('duration'))) <= 2));
}

function search(q) {
  return tracks().filter((t) => low(t.trackName).includes(low(q.get('track_name'))) && low(t.artistName).includes(low(q.get('artist_name'))));
}

const server = http.createServer((req, res) => {
  const url = new URL(req.url, 'http://127.0.0.1');
  const send = (status, body) => {
    res.writeHead(status, { 'Content-Type': 'application/json' });
    res.end(JSON.stringify(body));
  };
  try {
    if (req.method !== 'GET') return send(405, { code: 405, name: 'MethodNotAllowed', message: 'Only GET is answered' });
    if (url.pathname === '/api/get') {
      if (!url.searchParams.get('track_name') || !url.searchParams.get('artist_name')) {
        return send(400, { code: 400, name: 'QueryError', message: 'track_name and artist_name are required' });
      }
      const t = get(url.searchParams);
      return t ? send(200, t) : send(404, { code: 404, name: 'TrackNotFound', message: 'Failed to find specified track' });
    }
    if (url.pathname === '/api/search') return send(200, search(url.searchParams));
    return send(404, { code: 404, name: 'NotFound', message: 'No such endpoint' });
  } catch (e) {
    return send(500, { code: 500, name: 'StandInError', message: e.message });
  }
});

server.listen(Number(port) || 0, '127.0.0.1', () => {
  process.stdout.write(`LRCLIB stand-in listening on http://127.0.0.1:${server.address().port}/\n`);
});
