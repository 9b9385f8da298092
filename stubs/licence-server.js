#!/usr/bin/env node
// STAND-IN for Rendara's licence server, for machines without it (tests, trying the licence window).
// It is not the licence server: it listens on 127.0.0.1 only and refuses EVERY request in the server's
// error format ({"error":{"message","code","request_id"}}, status 403). No key, token or request passes it.
// Usage: node stubs/licence-server.js [port]   (port 0 or none = any free port; the address is printed)
'use strict';
const http = require('http');
const crypto = require('crypto');

const server = http.createServer((req, res) => {
  req.resume();
  req.on('end', () => {
    const body = JSON.stringify({
      error: {
        message: 'This license server is a stand-in: it refuses every request.',
        code: 'license_invalid',
        request_id: crypto.randomUUID(),
      },
    });
    res.writeHead(403, { 'Content-Type': 'application/json; charset=utf-8' });
    res.end(body);
  });
});

server.listen(Number(process.argv[2] || 0), '127.0.0.1', () => {
  console.log('licence server stand-in listening on http://127.0.0.1:' + server.address().port + '/');
});
