using System.Text;
using Extra = Rendara.T;

#pragma warning disable 1591

namespace aba
{
    partial class ahi
    {
        // The values of the ids declared in ahi.cs, in index order: each one reads its bytes from cqb at its offset.
        private const string Declared =
            "Install Node.js and add it to PATH: it runs the tweak engine." + // A
            Extra.a + // a
            "px" + // B
            Extra.b + // b
            "advanced" + // C
            "Close" + // c
            " " + // D
            "Rendara changes Windows settings that need administrator rights. Run it again, then choose Yes at the prompts." + // d
            "Rendara Boost" + // E
            "Could not load a page: " + // e
            "Any change can be undone in Settings, one or all of them." + // F
            "Cancel" + // f
            "#100E13" + // G
            "Your license could not be checked online." + // g
            "Hz" + // H
            "Turn a switch on to apply a tweak; turn it off to put that part of Windows back." + // h
            "Loading…" + // I
            "Something failed." + // i
            "One moment…" + // J
            "Learn more" + // j
            "Show details" + // K
            "Hidden" + // k
            "Continue" + // L
            "Not supported" + // l
            "Changes that need a restart take effect when you restart it." + // M
            "Copy text" + // m
            "Restart needed." + // N
            "Rename" + // n
            "Stop" + // O
            "Apply" + // o
            "Pause" + // P
            "Advanced" + // p
            "fps" + // Q
            "settings" + // q
            "Saved changes" + // R
            "Clear list" + // r
            "New" + // S
            "No items found" + // s
            "Rendara keeps a log of every change it makes, in its local data folder." + // T
            "Nothing is sent elsewhere: your settings and logs remain on this PC." + // t
            "Disabled" + // U
            "Open the log folder" + // u
            "Your changes were applied." + // V
            "Refresh" + // v
            "Restart Explorer?" + // W
            "Apply changes" + // w
            "Undo last step" + // X
            "Some changes need a restart first." + // x
            "Surface" + // Y
            "Inactive" + // y
            "Less" + // Z
            "Turn it off any time" + // z
            "#0E0C12" + // aA
            "Base" + // aa
            "#15121B" + // aB
            "Edge" + // ab
            "#18151D" + // aC
            "#1C1824" + // ac
            "#231E2C" + // aD
            "Mute" + // ad
            "#2D2638" + // aE
            "Glow" + // ae
            "#3A3349" + // aF
            "Shadow" + // af
            "#45405A" + // aG
            "Ink" + // ag
            "#524A63" + // aH
            "Fill" + // ah
            "#836BB3" + // aI
            "Hint" + // ai
            "Up" + // aJ
            "v1.0" + // aj
            "Show or hide the activity log (Ctrl+L)" + // aK
            "Click to see progress" + // ak
            "Trial" + // aL
            "Expires " + // al
            "d MMM yyyy" + // aM
            "Lifetime" + // am
            "?" + // aN
            "--" + // an
            Extra.aO + // aO
            "ok" + // ao
            "warn" + // aP
            Extra.ap + // ap
            Extra.aQ + // aQ
            Extra.aq + // aq
            Extra.aR + // aR
            "Nav" + // ar
            "\uE700" + // aS
            "Collapse" + // @as
            "collapse" + // aT
            "#6E6887" + // at
            "#2A2440" + // aU
            "FPS & Overlay" + // au
            "Build " + // aV
            ": " + // av
            "This page failed to load: " + // aW
            "Show " + // aw
            ", active" + // aX
            "\uE713" + // ax
            "Open" + // aY
            "\uE8A7" + // ay
            "Nothing found for \"" + // aZ
            "\"" + // az
            "Gaming" + // BA
            "GPU" + // Ba
            "CPU" + // BB
            "Network" + // Bb
            "Privacy & Bloat" + // BC
            "gaming" + // Bc
            "cpu" + // BD
            "network" + // Bd
            "debloat" + // BE
            "optimize" + // Be
            Extra.BF + // BF
            Extra.Bf + // Bf
            "#A78BFA" + // BG
            "PlainBtn" + // Bg
            "Tick " + // BH
            "nav.txt" + // Bh
            "shots" + // BI
            ".png" + // Bi
            "welcome" + // BJ
            "home" + // Bj
            "games" + // BK
            "allgames" + // Bk
            "win" + // BL
            "setup" + // Bl
            Extra.BM + // BM
            Extra.Bm + // Bm
            " FPS  ·  1% low " + // BN
            "#5C5872" + // Bn
            "No game running" + // BO
            " · profile on" + // Bo
            " · recording" + // BP
            "CPU " + // Bp
            "  ·  GPU " + // BQ
            "  ·  RAM " + // Bq
            "\n" + // BR
            "err" + // Br
            "✗" + // BS
            "task" + // Bs
            "Activity log · ⚠" + // BT
            "\uE768" + // Bt
            "\uEB90" + // BU
            Extra.Bu + // Bu
            "\uE73E" + // BV
            "\uE946" + // Bv
            "#908BA4" + // BW
            "HH:mm:ss" + // Bw
            "#756F8C" + // BX
            "MonoFont" + // Bx
            "info" + // BY
            "#D6D3E0" + // By
            "#9A95AE" + // BZ
            "#ECEAF4" + // Bz
            "#2A1618" + // bA
            " entries" + // ba
            "  ·  " + // bB
            " problem" + // bb
            "s" + // bC
            "Activity log" + // bc
            "tray16.ico" + // bD
            "Open the dashboard" + // bd
            "Game boost" + // bE
            "Free RAM" + // be
            "Crosshair" + // bF
            Extra.bf + // bf
            "Exit" + // bG
            "Rendara is running in the tray" + // bg
            "Overlays, game profiles and the stutter detective keep running. Right-click: Exit." + // bH
            "A task is still running. Close anyway?" + // bh
            "Rendara;component/mainwindow.xaml" + // bI
            Extra.bi + // bi
            Extra.bJ + // bJ
            "Keyboard & mouse input overlay" + // bj
            Extra.bK + // bK
            "Live FPS counter and frame times" + // bk
            "FPS overlay" + // bL
            "Benchmark" + // bl
            "Prove the difference" + // bM
            "Stutter detective" + // bm
            "stutter" + // bN
            "Game profiles" + // bn
            "System specs and motherboard" + // bO
            "hardware" + // bo
            "Temperatures" + // bP
            "Components" + // bp
            "Battery & storage" + // bQ
            "DNS speed test" + // bq
            "Connection latency" + // bR
            "memory" + // br
            "Memory use" + // bS
            "Clean temp files" + // bs
            "cleanup" + // bT
            "Remove bloatware apps" + // bt
            "Startup apps" + // bU
            "startup" + // bu
            Extra.bV + // bV
            Extra.bv + // bv
            Extra.bW + // bW
            Extra.bw + // bw
            "Check for driver/BIOS updates" + // bX
            Extra.bx + // bx
            "Tweak history" + // bY
            "Undo all tweaks" + // by
            "Reset on uninstall" + // bZ
            "Game Boost" + // bz
            "OPTIMIZE" + // CA
            "GAMING" + // Ca
            "HARDWARE" + // CB
            "MORE" + // Cb
            "\\x1B\\[[\\d;]*[A-Za-z]|[\\x00-\\x08\\x0E-\\x1F]" + // CC
            "profile" + // Cc
            "#1F1A28" + // CD
            "#161318" + // Cd
            "Restart your PC now to finish the changes?" + // CE
            "shutdown.exe" + // Ce
            "/r /t 0" + // CF
            "Copied to clipboard." + // Cf
            "Could not copy: " + // CG
            "Could not open the log file: " + // Cg
            "#8E89A3" + // CH
            "12" + // Ch
            "14" + // CI
            "#7C4EFF" + // Ci
            "Semibold" + // CJ
            "Bold" + // Cj
            "TileBg" + // CK
            "#332D42" + // Ck
            "Border" + // CL
            "Check" + // Cl
            "Card" + // CM
            "#8B4FF2" + // Cm
            "#5B3FB0" + // CN
            "acc" + // Cn
            Extra.CO + // CO
            Extra.Co + // Co
            "#86EFAC" + // CP
            "#15281D" + // Cp
            "#FCA5A5" + // CQ
            "#F5A524" + // Cq
            "#2E1719" + // CR
            "#FCD34D" + // Cr
            "#2E2414" + // CS
            "#C084FC" + // Cs
            "#231C38" + // CT
            "#D8B4FE" + // Ct
            "#241F33" + // CU
            "#B4B0C4" + // Cu
            "#1B1723" + // CV
            "#7DD3FC" + // Cv
            "Tone" + // CW
            "|" + // Cw
            "\uE8FB" + // CX
            "\uE8BB" + // Cx
            "SymbolFont" + // CY
            "\uE9CE" + // Cy
            "#0F1A2A" + // CZ
            "Hover" + // Cz
            "Line" + // cA
            "#26212F" + // ca
            "#9333EA" + // cB
            "#6366F1" + // cb
            "#3B82F6" + // cC
            "#0EA5E9" + // cc
            "#06B6D4" + // cD
            Extra.cd + // cd
            "#14B8A6" + // cE
            "#10B981" + // ce
            "#22C55E" + // cF
            "#84CC16" + // cf
            "#EAB308" + // cG
            "#F59E0B" + // cg
            "#F97316" + // cH
            "#EF4444" + // ch
            "#F43F5E" + // cI
            "#EC4899" + // ci
            "#D946EF" + // cJ
            "#A855F7" + // cj
            "#8B5CF6" + // cK
            Extra.ck + // ck
            " GB" + // cL
            Extra.cl + // cl
            " MB" + // cM
            "Creating a restore point" + // cm
            "restore_point_new" + // cN
            "dell" + // cn
            "alienware" + // cO
            "hewlett" + // co
            "hp" + // cP
            "hp " + // cp
            "lenovo" + // cQ
            "acer" + // cq
            "microsoft" + // cR
            "https://support.microsoft.com/surface" + // cr
            "https://www.acer.com/support" + // cS
            "https://pcsupport.lenovo.com" + // cs
            "https://support.hp.com/drivers" + // cT
            "https://www.dell.com/support/home" + // ct
            "asustek" + // cU
            "asus" + // cu
            "micro-star" + // cV
            "msi" + // cv
            "gigabyte" + // cW
            "asrock" + // cw
            "biostar" + // cX
            "evga" + // cx
            "supermicro" + // cY
            "intel" + // cy
            "intel.com" + // cZ
            "supermicro.com" + // cz
            "evga.com" + // DA
            "biostar.com.tw" + // Da
            "asrock.com" + // DB
            "gigabyte.com" + // Db
            "msi.com" + // DC
            "asus.com" + // Dc
            "\\s*\\(.*?\\)" + // DD
            "motherboard" + // Dd
            "https://www.google.com/search?q=" + // DE
            " BIOS download" + // De
            " site:" + // DF
            "gpu" + // Df
            "name" + // DG
            "nvidia" + // Dg
            "geforce" + // DH
            " driver" + // Dh
            "NVIDIA GeForce drivers" + // DI
            " download site:nvidia.com" + // Di
            "amd" + // DJ
            "radeon" + // Dj
            "AMD Radeon Software" + // DK
            " download site:amd.com" + // Dk
            "Intel Graphics Driver" + // DL
            " download site:intel.com" + // Dl
            " graphics driver download" + // DM
            Extra.Dm + // Dm
            "Turn off " + // DN
            "Apply again" + // Dn
            "DisplayFont" + // DO
            "Keep current" + // Do
            "Skip update" + // DP
            "Turning tweaks on, one by one; you can keep using your PC." + // Dp
            "Turn on " + // DQ
            "Putting every tweak back to the Windows default." + // Dq
            "All tweaks are applied." + // DR
            "A restore point is made before the first change, so Windows alone can roll everything back, even if Rendara is gone." + // Dr
            "A few tweaks did not apply." + // DS
            "Restart to finish tweaking." + // Ds
            "Some tweaks need a restart to work." + // DT
            "Close any game before turning tweaks on." + // Dt
            ", " + // DU
            "Later" + // Du
            "Open the activity log to see just what every step changed."; // DV

        /// <summary>
        /// Declared is const, so every Extra value joined into it must be a compile-time constant
        /// string. A length change to any entry, an Extra value included, moves every later entry
        /// in cqb.
        /// </summary>
        static ahi()
        {
            // This constructor only sizes cqc. All 355 slots stay null here.
            cqc = new string[355];
            cqb = Encoding.UTF8.GetBytes(Declared);
        }

        // A/B.cs
        public static string fg() => "product";
        public static string fH() => "v1/support-code";
        public static string xK() => "/";
        /// <summary>
        /// These are the three usual spellings of this machine's loopback address: a name, the IPv4
        /// address and the IPv6 address.
        /// </summary>
        public static string xk() => "localhost";
        public static string xL() => "127.0.0.1";
        /// <summary>
        /// The brackets are kept because an IPv6 literal appears as [::1] in a URI host, which is
        /// the form Uri.Host gives.
        /// </summary>
        public static string xl() => "[::1]";
        /// <summary>
        /// This is lowercase, the form Uri.Scheme reports. xm is the matching message for any other
        /// scheme.
        /// </summary>
        public static string xM() => "https";
        public static string xm() => "The license server address must use HTTPS.";
        public static string xN() => "application/json";
        /// <summary>
        /// This holds the scheme name alone, with no trailing space.
        /// </summary>
        public static string xn() => "Bearer";
        public static string xO() => "Could not reach the license server. Check your internet connection.";
        public static string xo() => "The license server returned an error.";
        public static string xP() => "http_";
        public static string Ir() => "error";
        public static string xp() => "message";
        public static string xQ() => "code";
        public static string xq() => "request_id";

        // A/b.2.cs
        public static string fM() => "00AAC56B-CD44-11d0-8CC2-00C04FC295EE";
        public static string xR() => "Signature recheck failed: ";
        public static string fh() => "Signature recheck: OK";
        public static string fI() => "Signature recheck: executable is not signed";
        public static string fi() => "Signature recheck: publisher not trusted (0x";
        /// <summary>
        /// This is a .NET numeric format, not text: uppercase hex padded to 8 digits. 255 prints as
        /// 000000FF, so the message reads "(0x000000FF)." once fj closes it. fk closes with no full
        /// stop.
        /// </summary>
        public static string fJ() => "X8";
        public static string fj() => ").";
        public static string fK() => "Authenticode subject not trusted (0x";
        public static string fk() => ")";
        public static string fL() => "Signature recheck: verification failed (0x";
        public static string fl() => "Authenticode verification failed: 0x";

        // Client/Core/Media.cs
        public static string Lw() => "RendaraMedia";
        public static string yQ() => "media: ";
        public static string ii() => "Spotify";
        /// <summary>
        /// An em dash with a space on each side goes between two texts.
        /// </summary>
        public static string LQ() => " — ";
        public static string dj() => "playpause";
        public static string Ub() => "next";
        public static string UB() => "prev";
        /// <summary>
        /// aBi, a command word such as "next", and Nj read as "media command next failed: " with
        /// the reason after it.
        /// </summary>
        public static string aBi() => "media command ";
        public static string Nj() => " failed: ";
        public static string aBJ() => "media seek failed: ";

        // Core/GameIcons.cs
        public static string iz() => ".lnk";
        /// <summary>
        /// WScript.Shell is the Windows Script Host COM object. Its CreateShortcut opens an
        /// existing .lnk as well as making a new one, and exposes TargetPath and IconLocation under
        /// these names.
        /// </summary>
        public static string JA() => "WScript.Shell";
        public static string Ja() => "CreateShortcut";
        public static string JB() => "TargetPath";
        /// <summary>
        /// IconLocation comes back as "path,index", so the file path has to be split from the icon
        /// index before use.
        /// </summary>
        public static string Jb() => "IconLocation";
        /// <summary>
        /// These are two characters, a colon and one backslash; the doubled backslash is only the
        /// C# escape.
        /// </summary>
        public static string JC() => ":\\";
        public static string iZ() => "bcc18b79-ba16-442f-80c4-8a59c30c463b";
        public static string Jc() => "Uninstall";
        public static string JD() => "Readme";
        public static string Jd() => "Manual";
        public static string JE() => "Website";
        public static string Je() => "Server";
        public static string JF() => "Editor";
        /// <summary>
        /// These two are wildcard patterns, while iz is the bare extension; keep the forms apart.
        /// </summary>
        public static string aBf() => "*.lnk";
        public static string aBG() => "*.url";
        public static string Qu() => "known_games";
        public static string QV() => "found";
        public static string Qv() => "path";
        public static string aBg() => "game icons: ";
        /// <summary>
        /// This is a WPF pack URI for resources compiled into the Rendara assembly. The ",,,"
        /// stands in for the "///" of the nested application URI, and the trailing slash leaves
        /// room for a file name.
        /// </summary>
        public static string yD() => "pack://application:,,,/Rendara;component/Assets/Games/";
        public static string yd() => "game icon ";

        // RendaraCs/Core/GamePresets.cs
        // 1 Fortnite
        public static string Jf() => "Fortnite";
        /// <summary>
        /// Names like this carry no .exe, matching Process.ProcessName. Keep that form when adding
        /// a game.
        /// </summary>
        public static string JI() => "FortniteClient-Win64-Shipping";
        public static string Ji() => "Easy Anti-Cheat + BattlEye";
        public static string JG() => "Rendering mode: Performance on mid-range GPUs";
        public static string Jg() => "In DirectX 12, turn off Nanite, Lumen and ray tracing";
        public static string JH() => "Turn on NVIDIA Reflex Low Latency (On + Boost)";
        public static string Jh() => "Let shader pre-compilation finish before you queue";
        public static string JJ() => "Fortnite runs Easy Anti-Cheat and BattlEye; keep the Epic launcher open";
        // 2 Valorant
        public static string Ic() => "Valorant";
        public static string JL() => "VALORANT";
        public static string Jl() => "VALORANT-Win64-Shipping";
        public static string JM() => "Riot Vanguard";
        public static string Jj() => "Multithreaded Rendering: On";
        public static string JK() => "Material, Texture and Detail Quality: Low";
        public static string Jk() => "Turn on Raw Input Buffer";
        public static string Jm() => "Vanguard starts with Windows: restart after installing. VAN errors can ask for TPM 2.0, Secure Boot, IOMMU or Memory Integrity";
        // 3 FiveM
        public static string JN() => "FiveM";
        public static string JP() => "Cfx.re adhesive";
        public static string Jn() => "Clear the FiveM cache folder after big updates";
        public static string JO() => "Install the game on an SSD";
        public static string Jo() => "Lower Extended Distance Scaling in the GTA V settings";
        public static string Jp() => "FiveM starts its own game process, so process priority is left alone";
        // 4 Roblox
        public static string JQ() => "Roblox";
        public static string Jr() => "Roblox Player";
        public static string JS() => "RobloxPlayerBeta";
        public static string Js() => "Hyperion (Byfron)";
        public static string Jq() => "Raise Maximum Frame Rate in the Roblox settings";
        public static string JR() => "Set Graphics Quality to manual, around 5";
        public static string JT() => "Roblox caps FPS at 60 until you raise Maximum Frame Rate";
        // 5 Counter-Strike 2
        public static string Jt() => "Counter-Strike 2";
        public static string JW() => "cs2";
        public static string Jw() => "Valve Anti-Cheat (VAC)";
        public static string JU() => "Play in exclusive fullscreen at your native refresh rate";
        public static string Ju() => "Boost Player Contrast: Enabled";
        public static string JV() => "Multisampling: 2x or 4x MSAA for steady frame times";
        public static string Jv() => "Wait for Vertical Sync: Disabled";
        public static string JX() => "VAC: Rendara changes only Windows settings, never the game files";
        // 6 Apex Legends
        public static string Jx() => "Apex Legends";
        /// <summary>
        /// Several launch options sit in one string, separated by single spaces; the same holds for
        /// KZ and kF.
        /// </summary>
        public static string JY() => "+fps_max 0 -novid";
        public static string ja() => "r5apex_dx12";
        public static string jB() => "Easy Anti-Cheat";
        public static string Jy() => "Cap FPS a few frames below your refresh rate";
        public static string JZ() => "Texture Streaming Budget: fit it to your VRAM";
        public static string Jz() => "Adaptive Resolution FPS Target: 0 (off)";
        public static string jA() => "Adaptive Supersampling: Off";
        // 7 League of Legends
        public static string ID() => "League of Legends";
        public static string jb() => "Wait for Vertical Sync: Off";
        public static string jC() => "Frame Rate Cap: Uncapped or 240";
        public static string jc() => "Turn off the Riot Client overlay in game";
        public static string jD() => "League also needs Riot Vanguard (since 2024)";
        // 8 Call of Duty: Warzone
        public static string Id() => "Call of Duty: Warzone";
        public static string jF() => "Call of Duty";
        public static string jf() => "Warzone";
        public static string jG() => "cod";
        public static string jg() => "Ricochet";
        public static string jd() => "On-Demand Texture Streaming: Off on slow internet";
        public static string jE() => "VRAM Scale Target: 80-90 %";
        public static string je() => "Upscaling: DLSS or FSR Quality";
        public static string jH() => "Ricochet needs TPM 2.0 and Secure Boot for current titles";
        // 9 PUBG
        public static string jh() => "PUBG BATTLEGROUNDS";
        public static string jj() => "TslGame";
        public static string jK() => "BattlEye";
        public static string jI() => "Screen Scale: 100";
        public static string ji() => "Anti-Aliasing Ultra, everything else Very Low";
        public static string jJ() => "Use DirectX 11 Enhanced";
        // 10 Escape from Tarkov
        public static string jk() => "Escape from Tarkov";
        public static string jm() => "Tarkov";
        public static string jN() => "EscapeFromTarkov";
        public static string jL() => "Only use physical cores: try it on";
        public static string jl() => "Automatic RAM Cleaner: On with 16 GB of RAM";
        public static string jM() => "Mip Streaming: On";
        public static string jn() => "Tarkov is CPU-bound; its priority is set to Above normal";
        // 11 Dead by Daylight
        public static string jO() => "Dead by Daylight";
        public static string jQ() => "DeadByDaylight-Win64-Shipping";
        public static string jo() => "Anti-Aliasing: Off or Low";
        public static string jP() => "FPS limit 120 (unlock it in the settings)";
        public static string jp() => "Close the overlays you don't use";
        // 12 Minecraft (Java Edition)
        public static string jq() => "Minecraft";
        public static string jT() => "Minecraft Launcher";
        /// <summary>
        /// Both paths hold %…% variables, so they need Environment.ExpandEnvironmentVariables
        /// before any file check. %ProgramFiles(x86)% is defined only on 64-bit Windows.
        /// </summary>
        public static string jt() => "%ProgramFiles(x86)%\\Minecraft Launcher\\MinecraftLauncher.exe";
        public static string jU() => "%ProgramFiles%\\Minecraft Launcher\\MinecraftLauncher.exe";
        /// <summary>
        /// This is written without .exe, the form Process.ProcessName reports. jv gives the reason
        /// priority is left alone for it.
        /// </summary>
        public static string ju() => "javaw";
        public static string jV() => "Server-side anti-cheat";
        public static string jR() => "Install Sodium (Fabric) for a much higher FPS";
        public static string jr() => "Give Java 4-8 GB of RAM in the launcher";
        public static string jS() => "Render Distance: 12 chunks";
        public static string js() => "VSync: Off, Max Framerate: Unlimited";
        public static string jv() => "Java Edition runs as javaw.exe, which other Java apps share, so priority is left alone";
        // 13 Overwatch 2
        public static string jW() => "Overwatch 2";
        public static string jY() => "Overwatch";
        public static string jy() => "Blizzard anti-cheat";
        public static string jw() => "Reduce Buffering: On";
        public static string jX() => "NVIDIA Reflex: Enabled + Boost";
        public static string jx() => "Render Scale: 100 %";
        // 14 ELDEN RING
        public static string jZ() => "ELDEN RING";
        public static string Kb() => "eldenring";
        public static string jz() => "Ray Tracing Quality: Off";
        public static string KA() => "Grass Quality: Low";
        public static string Ka() => "Motion Blur: Off";
        public static string KB() => "Shadow Quality: Medium";
        // 15 Rust
        public static string KC() => "Rust";
        public static string Kc() => "RustClient";
        // 16 Marvel Rivals
        public static string KD() => "Marvel Rivals";
        public static string KF() => "MarvelRivals";
        public static string Kf() => "Marvel-Win64-Shipping";
        public static string KG() => "NetEase Anti-Cheat";
        public static string Kd() => "Turn off Lumen Global Illumination";
        public static string KE() => "Super Resolution: DLSS or FSR Quality";
        public static string Ke() => "Frame Generation: Off in competitive";
        // 17 Rainbow Six Siege
        public static string Kg() => "Rainbow Six Siege";
        public static string Ki() => "Rainbow Six";
        public static string KJ() => "RainbowSix";
        public static string KH() => "Render Scaling: 100";
        public static string Kh() => "Frame Rate Limit: Off";
        public static string KI() => "Shadow Quality: Low";
        // 18 Destiny 2
        public static string Kj() => "Destiny 2";
        public static string KM() => "Destiny2";
        public static string Km() => "destiny2";
        public static string KK() => "Framerate Cap at your refresh rate";
        public static string Kk() => "Depth of Field: Off";
        public static string KL() => "Chromatic Aberration: Off";
        public static string Kl() => "Keep the shader cache on an SSD";
        // 19 THE FINALS
        public static string KN() => "The Finals";
        public static string KP() => "THE FINALS";
        public static string Kp() => "Discovery";
        public static string Kn() => "Global Illumination: Static (RTXGI off)";
        public static string KO() => "Use DLSS/FSR Quality, not Performance";
        public static string Ko() => "Let the shaders compile in the menu first";
        // 20 ARC Raiders
        public static string KQ() => "ARC Raiders";
        public static string Kq() => "Arc Raiders";
        public static string KR() => "PioneerGame";
        // 21 Battlefield 6
        public static string Kr() => "Battlefield 6";
        public static string KU() => "bf6";
        public static string Ku() => "EA Javelin";
        public static string KS() => "Future Frame Rendering: On";
        public static string Ks() => "High Fidelity Objects: Low";
        public static string KT() => "Performance overlay: Off";
        public static string Kt() => "Sun Shadows: Medium";
        public static string KV() => "EA Javelin needs Secure Boot turned on in UEFI";
        // 22 Delta Force
        public static string Kv() => "Delta Force";
        public static string KX() => "DeltaForceClient-Win64-Shipping";
        public static string Kx() => "ACE (Anti-Cheat Expert)";
        public static string KW() => "Limit FPS to your monitor's refresh rate";
        public static string Kw() => "Turn off motion blur";
        public static string KY() => "ACE loads a kernel driver; overlays and injectors may be blocked";
        // 23 Team Fortress 2
        public static string Ky() => "Team Fortress 2";
        public static string KZ() => "-novid -nojoy -high";
        public static string kb() => "tf_win64";
        public static string Kz() => "Multicore Rendering: On";
        public static string kA() => "Motion Blur: Disabled";
        public static string ka() => "Cap FPS with fps_max in the console";
        public static string kB() => "Use the 64-bit client";
        // 24 Deadlock
        public static string kC() => "Deadlock";
        public static string kE() => "deadlock";
        public static string kc() => "Anti-Aliasing: FXAA";
        public static string kD() => "Shadows: Medium";
        public static string kd() => "Max FPS: uncapped";
        // 25 Dota 2
        public static string ke() => "Dota 2";
        public static string kF() => "-dx11 -novid -high";
        public static string kg() => "dota2";
        public static string kf() => "Rendering API: DirectX 11 or Vulkan";
        public static string kG() => "Max FPS: 240";
        // 26 EA SPORTS FC 26
        public static string kH() => "EA SPORTS FC 26";
        public static string ki() => "EA SPORTS FC";
        public static string kJ() => "FC 26";
        public static string kj() => "FC26";
        public static string kh() => "Strand-based hair: Off";
        public static string kI() => "Frame rate: 120 or Unlimited";
        public static string kK() => "EA Javelin anti-cheat: overlays and injectors are blocked";
        // 27 DayZ
        public static string kk() => "DayZ";
        public static string km() => "DayZ_x64";
        public static string kL() => "Object Detail: Low";
        public static string kl() => "Terrain Detail: Low";
        public static string kM() => "Add -cpuCount to the Steam launch options";
        // 28 Fall Guys
        public static string kN() => "Fall Guys";
        public static string kP() => "FallGuys_client_game";
        public static string kn() => "V-Sync: Off";
        public static string kO() => "Resolution Scaling: 100 %";
        public static string ko() => "Close browsers running in the background";
        // 29 Grand Theft Auto V
        public static string kp() => "Grand Theft Auto V";
        public static string kr() => "GTA5";
        public static string kS() => "BattlEye (GTA Online)";
        public static string kQ() => "Grass Quality: Normal";
        public static string kq() => "MSAA: Off";
        public static string kR() => "Frame Scaling Mode: Off";
        // 30 Halo Infinite
        public static string ks() => "Halo Infinite";
        public static string ku() => "HaloInfinite";
        public static string kT() => "Minimum Frame Rate target: Off";
        public static string kt() => "Async Compute: On";
        public static string kU() => "Simulation Quality: Low";
        // 31 Hunt: Showdown 1896
        public static string kV() => "Hunt: Showdown 1896";
        public static string kX() => "Hunt Showdown";
        public static string kx() => "HuntGame";
        public static string kv() => "Vsync: Off";
        public static string kW() => "Anti-Aliasing: SMAA";
        public static string kw() => "Texture Streaming: On";
        public static string kY() => "Delete the shader cache after engine updates";

        // Rendara/MainWindow.xaml.cs
        public static string NI() => "Screenshot failed: ";
        public static string Ni() => "#1D1826";
        public static string Nf() => " (+";
        public static string NG() => "▶ ";
        public static string NH() => "Ready";
        public static string Ng() => "Last task failed — see the log";
        public static string Nh() => "Engine did not start — see the log";
        public static string Lj() => "[";
        /// <summary>
        /// In this custom date format MM is the month and mm the minutes, and HH is the 24-hour
        /// clock, so 2:05:09 pm shows as 14:05:09. Lj and Lk put the stamp in brackets followed by
        /// a space.
        /// </summary>
        public static string LK() => "yyyy-MM-dd HH:mm:ss";
        public static string Lk() => "] ";

        // A/pagesgenerics.cs
        public static string Oa() => "hardware_info";
        public static string OB() => "system";
        public static string Ob() => "hardware load: ";
        public static string OC() => "system_health";
        public static string Oc() => "health";
        public static string OD() => "health load: ";
        // v1-WPF/Controls/SparkGraph.cs
        public static string Gw() => "Segoe UI";
        public static string My() => "Collecting data…";
        public static string MZ() => "avg ";
        public static string mA() => "now";
        /// <summary>
        /// There is no space before the s, so 30 followed by this reads "30s ago".
        /// </summary>
        public static string Mz() => "s ago";
        // Overlays/OverlayWindow.cs: the body font (ProfilePage reads the same resource as "Ui")
        public static string fG() => Extra.fG;
        // Overlays/PerfOverlay.cs
        public static string XF() => "#E4E1EC";
        public static string pr() => "FPS";
        public static string xe() => "1% ";
        public static string xF() => "   0.1% ";
        /// <summary>
        /// This placeholder matches the live layout: xe + "--" + xF + "--" gives exactly this
        /// string. A change to xe or xF needs the same change here.
        /// </summary>
        public static string xE() => "1% --   0.1% --";
        /// <summary>
        /// This custom format rounds to one decimal and always keeps a digit before the point, so
        /// 16.666 gives 16.7 and 0.04 gives 0.0.
        /// </summary>
        public static string pv() => "0.0";
        public static string pW() => " ms";
        /// <summary>
        /// The same rule applies here: "--" followed by pW is exactly this string.
        /// </summary>
        public static string xf() => "-- ms";
        public static string xG() => "No game detected";
        /// <summary>
        /// These two spaces are a gap in the overlay text. Like the other fragments here, the
        /// spaces are part of the layout and must not be trimmed.
        /// </summary>
        public static string xg() => "  ";
        public static string xH() => "°";
        public static string xh() => "GPU ";
        public static string qv() => " MHz";
        public static string xI() => "RAM ";
        public static string qW() => " / ";
        public static string xi() => "VRAM ";
        public static string xJ() => "r";
        public static string xj() => "b";

        // ui/OptimizeProgress.cs
        public static string dQ() => "#E6100E16";
        public static string dq() => "#26FFFFFF";
        /// <summary>
        /// In WPF path markup this is a radius-63 arc, swept clockwise from (66,3) to (129,66): a
        /// quarter of a circle centred on (66,66). A new radius needs both end points moved so they
        /// stay on that circle.
        /// </summary>
        public static string dR() => "M 66,3 A 63,63 0 0 1 129,66";
        public static string dr() => "#F4F2FA";
        public static string dS() => "Optimizing your PC…";
        public static string ds() => "#B8B4C8";
        public static string dT() => "Done";
        public static string DZ() => "PrimaryButton";
        public static string dt() => "Hide";
        public static string dU() => "Keeps running; click the activity badge to bring it back";
        public static string du() => "running";
        public static string NV() => "skip";
        public static string nh() => "fail";
        /// <summary>
        /// dV, 3, dv and 7 read "Step 3 of 7"; the spaces inside the fragments make that layout.
        /// </summary>
        public static string dV() => "Step ";
        public static string dv() => " of ";
        public static string dW() => "Optimize finished: ";
        /// <summary>
        /// The leading space is there because this is appended after a finished sentence.
        /// </summary>
        public static string dw() => " Some steps failed, see the log.";
        public static string Dv() => ".";
        public static string dX() => "#3DDC97";
        public static string dx() => " tweaks were already on or skipped.";
        public static string dY() => " steps did not finish:";
        public static string dy() => "✗ ";

        // Pages/TweakUi.cs
        // catalog tweak ids (engine `catalog` reply, tweaks[].id) and the glyph each row shows
        public static string Eo() => "power_ultimate";
        public static string Ed() => Extra.Ed;
        public static string EP() => "fso_off";
        public static string Ep() => Extra.Ep;
        public static string EQ() => "suggested_apps_off";
        public static string Eq() => Extra.Eq;
        public static string ER() => "animations_off";
        public static string Er() => "\uE771";
        public static string ES() => "startup_delay_off";
        public static string Es() => "game_dvr_off";
        public static string ET() => "\uE714";
        public static string Et() => "usb_suspend_off";
        public static string EU() => "\uE7E8";
        public static string Eu() => "timer_resolution";
        public static string EV() => "\uE916";
        public static string Ev() => "dynamic_tick_off";
        public static string EW() => Extra.EW;
        public static string Ew() => "game_notifications_off";
        public static string EX() => "\uE708";
        public static string Ex() => "telemetry_off";
        public static string EY() => "\uE72E";
        public static string Ey() => "cpu_priority";
        public static string EF() => Extra.EF;
        public static string EZ() => "mmcss_games";
        public static string Ez() => "\uE767";
        public static string eA() => "system_responsiveness";
        public static string ea() => "\uE9D9";
        public static string eB() => "game_mode";
        public static string EE() => "\uE7FC";
        public static string eb() => "windowed_optimizations";
        public static string eC() => "\uE740";
        public static string ec() => "background_apps_off";
        public static string eD() => "\uE945";
        public static string ed() => Extra.ed;
        public static string eE() => Extra.eE;
        public static string ee() => "sticky_keys_off";
        public static string eF() => Extra.eF;
        public static string ef() => "delivery_optimization_off";
        public static string eG() => "\uE777";
        public static string eg() => "transparency_off";
        public static string eH() => "hags";
        public static string Ee() => Extra.Ee;
        public static string eh() => "snap_assist_off";
        public static string eI() => "\uE7C4";
        public static string ei() => "audio_enhancements_off";
        public static string eJ() => "\uE8D6";
        public static string ej() => "standby_trim";
        public static string eK() => "\uEEA0";
        public static string ek() => "power_throttling_off";
        public static string eL() => "\uE83F";
        public static string el() => "nagle_off";
        public static string Eg() => "\uE968";
        public static string eM() => "wifi_sense_off";
        public static string em() => "\uEC3F";
        public static string eN() => "bluetooth_power_save_off";
        public static string en() => "\uE702";
        public static string eO() => "svchost_split";
        public static string eo() => "\uE770";
        public static string eP() => "taskbar_widgets_off";
        public static string ep() => "error_reporting_off";
        public static string eQ() => "\uE90F";
        public static string eq() => "windows_tips_off";
        public static string dh() => "\uE711";
        public static string eR() => "start_menu_ads_off";
        public static string er() => "onedrive_off";
        public static string eS() => "\uE753";
        public static string es() => "copilot_off";
        public static string eT() => "\uE716";
        public static string et() => "memory_compression_off";
        public static string eU() => "timeline_off";
        public static string eu() => "\uE81C";
        public static string eV() => "maintenance_off";
        public static string ev() => "\uE787";
        public static string eW() => "mitigations_off";
        public static string ew() => "feedback_off";
        public static string eX() => "\uE715";
        public static string ex() => "clipboard_history_off";
        public static string eY() => "\uE8C8";
        public static string ey() => "typing_insights_off";
        public static string eZ() => "\uE775";
        public static string ez() => "location_off";
        public static string FA() => "\uE909";
        public static string Fa() => "tcp_autotuning";
        public static string FB() => "\uE72C";
        public static string Fb() => "tcp_ack_frequency";
        public static string FC() => "\uE774";
        public static string Fc() => "uac_dimming_off";
        public static string FD() => "\uE7EF";
        public static string Fd() => "pcie_aspm_off";
        public static string FE() => "eee_off";
        public static string Fe() => "\uE839";
        public static string FF() => "ecn_off";
        public static string Ff() => "find_my_device_off";
        public static string FG() => "sysmain_off";
        public static string Fg() => "\uE912";
        public static string FH() => "search_indexing_off";
        public static string Fh() => Extra.Fh;
        public static string FI() => "advertising_id_off";
        public static string Fi() => "\uE8D7";
        public static string FJ() => "activity_history_off";
        public static string Fj() => "vbs_off";
        public static string FK() => "\uEA18";
        public static string Fk() => "filter_keys_off";
        public static string FL() => "\uE776";
        public static string Fl() => "print_spooler_off";
        public static string EG() => "\uE9F5";
        public static string FM() => "store_auto_update_off";
        // categories (catalog tweaks[].cat) and their glyphs
        public static string EC() => "System";
        public static string ED() => "Services";
        public static string Ec() => "Visuals";
        public static string Ef() => "\uE74D";
        public static string EH() => Extra.EH;
        // filter, badges, states
        public static string EO() => "All";
        public static string dz() => "On";
        public static string EA() => "available";
        public static string Ea() => "Failed";
        public static string EB() => "Excluded";
        public static string Eb() => Extra.Eb;
        public static string En() => "Off";
        public static string Eh() => "Recommended";
        public static string EI() => "Restart";
        public static string Ei() => "Takes effect after a restart";
        public static string EJ() => Extra.EJ;
        public static string Ej() => Extra.Ej;
        /// <summary>
        /// The two newlines leave a blank line before the reason that follows.
        /// </summary>
        public static string EK() => "\n\nNot available: ";
        public static string Ek() => "\uE8D8";
        public static string dJ() => Extra.dJ;
        public static string EL() => "#8A86A0";
        public static string EM() => "Excluded from Optimize now. Click to include it again.";
        public static string El() => "Exclude from Optimize now and presets";
        public static string Em() => "Not available";
        public static string EN() => "Working…";

        // Rendara.App/Pages/OptimizePage.cs
        public static string VA() => "Optimize";
        public static string Va() => "Windows, services and input tweaks, one switch each";
        public static string SR() => "optimized";
        public static string OF() => "Accent";
        public static string Sr() => "Checking…";
        public static string VB() => "Optimize now";
        public static string Vb() => "Turn on this tab";
        public static string dA() => Extra.dA;
        public static string VC() => "Revert this tab";
        public static string ql() => "Input";
        public static string Vc() => "Profile name";
        public static string lF() => "Profiles";
        public static string VD() => "Presets turn a set of tweaks on in one go. Save your current selection as your own profile.";
        public static string Vd() => "Save current";
        public static string St() => "profiles";
        public static string VE() => "Show";
        public static string mI() => "Show:";
        public static string Ve() => "Safe";
        public static string VF() => "Only tweaks with no side effects";
        public static string Vf() => "Balanced";
        public static string VG() => "Good gains, nothing you will notice day to day";
        public static string Vg() => "Competitive";
        public static string VH() => "Everything that lowers input lag, even with trade-offs";
        public static string Vh() => "Every recommended tweak that is not excluded";
        public static string VI() => "Everything";
        public static string Vi() => "Every available tweak except the ones you excluded";
        public static string VJ() => "Stock Windows";
        public static string Vj() => "Revert every tweak to the Windows default";
        public static string VK() => " tweaks on";
        /// <summary>
        /// With a name between them these read: Delete the profile "Quick"? The quote marks are in
        /// the fragments, so the name itself carries none.
        /// </summary>
        public static string aaF() => "Delete the profile \"";
        public static string aaf() => "\"?";
        public static string zh() => "Delete profile";
        public static string Vk() => "Delete this profile";
        /// <summary>
        /// Vn, a tab name and VO read "Everything in Gaming is already on."
        /// </summary>
        public static string Vn() => "Everything in ";
        public static string VO() => " is already on.";
        public static string Vo() => " tweaks that are still off?";
        public static string VP() => "Turn on tab";
        /// <summary>
        /// mT, a count and mt read "Turning on 5 tweaks".
        /// </summary>
        public static string mT() => "Turning on ";
        public static string mt() => " tweaks";
        public static string Vp() => "Nothing in ";
        /// <summary>
        /// VQ, a count and Vq read "Revert 5 tweaks to the Windows default?"
        /// </summary>
        public static string VQ() => "Revert ";
        public static string Vq() => " tweaks to the Windows default?";
        public static string mv() => "Revert tab";
        public static string ms() => "Reverting ";
        public static string VL() => "Type a name for the profile first.";
        public static string Vl() => "That name belongs to a built-in profile.";
        /// <summary>
        /// VM, a name, Vm, a count and VN read: Saved "Quick" with 12 tweaks.
        /// </summary>
        public static string VM() => "Saved \"";
        public static string Vm() => "\" with ";
        public static string VN() => " tweaks.";
        public static string aaG() => "\" is already applied.";
        public static string aag() => "Apply \"";
        /// <summary>
        /// aag, a name, this, a count and aah read: Apply "Quick"? This turns on 12 tweaks.
        /// </summary>
        public static string aaH() => "\"? This turns on ";
        public static string aah() => " tweaks.";
        public static string aAx() => "Apply ";
        public static string aaI() => ": turning on ";
        public static string aai() => " tweaks";
        public static string aaJ() => "Already matching \"";
        public static string aaj() => "\".";
        /// <summary>
        /// aaK, a name, aak, 3, aaL, 2 and aal read: Switch to "Quick"? Turns on 3, reverts 2.
        /// </summary>
        public static string aaK() => "Switch to \"";
        public static string aak() => "\"? Turns on ";
        public static string aaL() => ", reverts ";
        public static string aal() => ".";
        public static string aaM() => "Apply profile";
        public static string aam() => "Profile \"";
        public static string aaN() => "\": reverting ";
        public static string aan() => "\": turning on ";
        public static string VS() => " recommended tweaks missing";
        public static string Vr() => " optional tweaks left";
        public static string VR() => "Fully optimized";
        public static string Vs() => "Recommended tweaks weigh most. Excluded tweaks do not count.";
        public static string VT() => " applied";

        // ui/Pages/Actions.cs
        public static string Nz() => "Another change is still running. Try again when it finishes.";
        /// <summary>
        /// Each listed tweak gets its own line as "• name"; nb closes a list that does not show
        /// every tweak.
        /// </summary>
        public static string NL() => "• ";
        public static string nA() => "Optimize will turn on ";
        public static string na() => " recommended tweaks";
        /// <summary>
        /// nA, a count, na and this fragment read "Optimize will turn on 12 recommended tweaks:",
        /// then the list starts on the next line.
        /// </summary>
        public static string nB() => ":\n";
        public static string nb() => "\n…and more";
        /// <summary>
        /// Each \n\n fragment opens a new paragraph in the confirm text, and nb starts a new line
        /// after the list.
        /// </summary>
        public static string nC() => "\n\nIt also makes a restore point, cleans junk files, closes heavy background apps and frees RAM.";
        public static string nc() => "\n\nSkipped because you excluded them: ";
        public static string nD() => "\n\nContinue?";
        public static string Fv() => "Optimize now?";
        // OptimizeProgress step keys and labels
        public static string nd() => "restore";
        public static string nE() => "tweaks";
        public static string ne() => "Turning on the ";
        public static string Nn() => "tw:";
        public static string nF() => "skip:";
        public static string nf() => "Excluded by you";
        public static string nG() => "clean";
        public static string ng() => "Cleaning junk files";
        public static string Nr() => "close";
        public static string NS() => "Closing heavy background apps";
        public static string LE() => "ram";
        public static string Ns() => "Freeing RAM";
        public static string nH() => "restore_point";
        public static string NN() => "Applying: ";
        public static string nI() => " recommended tweaks on";
        public static string ni() => "Needs a restart";
        public static string nJ() => " could not be applied";
        public static string nj() => "Already on";
        // junk clean: the engine script (Engine.Do counts "cleaned" bytes for silent_filter_* scripts)
        public static string nK() => "Cleaning junk files…";
        /// <summary>
        /// Keep the silent_filter_ prefix in this name, or the cleaned bytes stop being counted for
        /// this script.
        /// </summary>
        public static string nk() => "silent_filter_clean";
        public static string mu() => "ids";
        public static string mH() => "safe";
        public static string mF() => "id";
        public static string NP() => "Freed ";
        public static string nL() => "cleaned";
        public static string NU() => "Closed ";
        public static string NW() => "Closed: ";
        public static string Nw() => "Nothing heavy was running";
        public static string NO() => "Freed RAM: ";
        public static string NX() => " MB of RAM";
        public static string nl() => ". Restart to finish";
        public static string nn() => "Already optimized";
        public static string nM() => "Done with ";
        public static string nm() => " problems";
        /// <summary>
        /// nl holds the same text as this entry; changing one does not change the other.
        /// </summary>
        public static string nN() => ". Restart to finish";
        public static string nO() => "Optimize stopped: ";
        public static string no() => "Optimize failed: ";
        // Game Boost
        public static string NQ() => "Game Boost started";
        public static string Nq() => "leaks";
        public static string NR() => "Closing apps that leak handles";
        public static string NT() => "dns";
        public static string Nt() => "Flushing the DNS cache";
        public static string Nu() => " (handle leak)";
        public static string Nv() => "No leaking apps";
        /// <summary>
        /// ipconfig with /flushdns clears only the Windows DNS resolver cache; adapters and leases
        /// are left as they are.
        /// </summary>
        public static string Nl() => "ipconfig.exe";
        public static string NM() => "/flushdns";
        public static string Nx() => "Game Boost done";
        public static string NY() => ", closed ";
        public static string Ny() => " apps";
        public static string NZ() => "Game Boost failed";
        public static string No() => " MB (manual)";
        public static string Np() => " MB of RAM";
        // launching a game
        public static string nP() => " is not installed at ";
        public static string np() => ".";
        public static string nQ() => "Starting ";
        /// <summary>
        /// This is one character, U+2026, not three full stops. nQ + name + nq reads "Starting
        /// Fortnite…".
        /// </summary>
        public static string nq() => "…";
        public static string lM() => "explorer.exe";
        /// <summary>
        /// nR, a name, nr, 512 and nS read "Started Fortnite after freeing 512 MB first".
        /// </summary>
        public static string nR() => "Started ";
        public static string nr() => " after freeing ";
        public static string nS() => " MB first";
        public static string ns() => "Could not start ";
        public static string Nm() => "Restore point created";
        // revert all
        public static string nT() => "Revert every tweak Rendara has turned on back to the Windows default?";
        public static string nt() => "Reverting all tweaks";
        public static string nU() => "revert_all";
        public static string nu() => "reverted";
        public static string nV() => "failed";
        /// <summary>
        /// mh differs from EI only in case; a case-sensitive comparison tells them apart.
        /// </summary>
        public static string mh() => "restart";
        public static string nv() => "Nothing was reverted. ";
        public static string nw() => " tweaks could not be reverted.";
        public static string nW() => "";
        /// <summary>
        /// nX, 12 and nx read "Reverted 12 tweaks"; ny ends the sentence with the restart note and
        /// nY without it.
        /// </summary>
        public static string nX() => "Reverted ";
        public static string nx() => " tweaks";
        public static string ny() => ". Restart to finish.";
        public static string nY() => ".";
        public static string nZ() => " could not be reverted.";
        /// <summary>
        /// This name is separate from nU and not formed by appending to it, so renaming one leaves
        /// the other as it is.
        /// </summary>
        public static string nz() => "revert_all_pending";
        public static string OA() => "Revert failed: ";

        // _build/A/Pages/CleanupPage.cs
        public static string Od() => "Cleanup";
        public static string OE() => "Temp files, caches and logs you can safely delete";
        public static string Oe() => "\uE894";
        public static string Of() => Extra.Of;
        public static string OG() => "Clean selected";
        public static string Og() => "Reclaimable space";
        public static string OH() => "See disk usage";
        public static string lt() => Extra.lt;
        public static string Oh() => "Rescan";
        public static string yS() => "clean_sizes";
        public static string ys() => "sizes";
        public static string yT() => "Could not measure sizes: ";
        public static string mG() => "desc";
        public static string yt() => "Optional";
        public static string OI() => " items selected";
        public static string Oi() => " more in ";
        public static string OJ() => " (not selected)";
        /// <summary>
        /// yq, 6 and yR read "Cleaning 6 items".
        /// </summary>
        public static string yq() => "Cleaning ";
        public static string yR() => " items";
        public static string yr() => "Freed ";

        // _build/A/Pages/CpuPage.cs
        public static string Oj() => "Load, clocks, temperature and core parking";
        /// <summary>
        /// The full hive name is the form Registry.GetValue takes. CentralProcessor\0 is the first
        /// logical processor, and its ProcessorNameString holds the processor's name.
        /// </summary>
        public static string Fn() => "HKEY_LOCAL_MACHINE\\HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0";
        public static string FO() => "ProcessorNameString";
        /// <summary>
        /// The tilde is part of the value name. The value is a DWORD in MHz, so 3600 reads as 3.6
        /// GHz.
        /// </summary>
        public static string OK() => "~MHz";
        public static string Ok() => "Intel";
        public static string OL() => "AMD";
        public static string Ol() => "Unknown processor";
        /// <summary>
        /// A count goes before this: "16 logical processors".
        /// </summary>
        public static string OM() => " logical processors";
        public static string Om() => "Live";
        public static string ON() => "Load";
        public static string On() => "\uE9CA";
        public static string OO() => "Temperature";
        public static string Oo() => "Clock speed";
        public static string OP() => "Active cores";
        public static string Op() => "Windows parks idle cores to save power; parked cores wake up more slowly.";
        public static string OQ() => "Per-core load";
        public static string Oq() => "cores";
        public static string OR() => "Processor tweaks";
        public static string Or() => "Temperature needs a supported sensor; clock speed is estimated from Windows performance counters.";
        /// <summary>
        /// This is a single em dash, U+2014, not a hyphen.
        /// </summary>
        public static string OS() => "—";
        public static string Os() => "#1D1D24";
        public static string Ot() => "No sensor";
        public static string OT() => "°C";
        public static string OU() => " GHz";
        public static string OV() => " GHz (base)";
        public static string Ou() => "n/a";
        public static string Ov() => "Core ";
        // Rendara/Pages/NvidiaPage.cs (the GPU page)
        public static string Lc() => Extra.Lc;
        public static string uv() => "Load, temperature, clocks and video memory";
        public static string uW() => "Detecting graphics card…";
        public static string qL() => "Driver updates";
        public static string uw() => "GPU load";
        public static string qi() => "Core clock";
        public static string uX() => "Video memory";
        public static string ux() => "Fan";
        public static string uY() => "Power draw";
        public static string uy() => "Graphics tweaks";
        public static string mM() => "adapter";
        public static string uZ() => "driver";
        public static string qS() => "api";
        public static string qI() => "Unknown graphics card";
        public static string qs() => "Driver ";
        public static string uz() => "API: ";
        public static string qw() => " W";

        // Rendara/Pages/NvidiaOptimizerPage.cs
        public static string UC() => "NVIDIA Optimizer";
        public static string Uc() => "Driver profile settings for lower latency and steadier frame times";
        // the 24 driver-profile settings: Area, Label, Description, Key (setting id the engine's nvidia_apply knows), Profile (value)
        public static string Uf() => "Latency";
        public static string UK() => "Performance";
        public static string Us() => "Display";
        public static string Ux() => "Image quality";
        public static string uh() => "Antialiasing";
        public static string uO() => "Post-processing";
        public static string ur() => "Shaders and GPU";
        public static string Uh() => "on";
        public static string Uj() => "off";
        public static string UP() => "performance";
        public static string Uz() => "app";
        public static string ut() => "unlimited";
        /// <summary>
        /// From here each setting takes three entries: label, description, key. For example UG, Ug
        /// and UH give Low Latency Mode, its text and low_latency.
        /// </summary>
        public static string UG() => "Low Latency Mode";
        public static string Ug() => "Ultra: the CPU hands each frame to the GPU just in time.";
        public static string UH() => "low_latency";
        public static string UI() => "Vertical sync";
        public static string Ui() => "Off: frames go out as soon as they are ready.";
        public static string UJ() => "vsync";
        public static string Uk() => "Triple buffering";
        public static string UL() => "Only matters with vertical sync on in OpenGL games.";
        public static string Ul() => "triple_buffering";
        public static string UM() => "Threaded optimization";
        public static string Um() => "Spreads the driver's work over several CPU cores.";
        public static string UN() => "threaded_optimization";
        public static string Un() => "Power management mode";
        public static string UO() => "Prefer maximum performance: the GPU keeps its clocks up while you play.";
        public static string Uo() => "power_mode";
        public static string Up() => "Variable refresh rate";
        public static string UQ() => "Lets G-SYNC and VRR displays follow the game's frame rate.";
        public static string Uq() => "vrr";
        public static string UR() => "Background frame limit";
        public static string Ur() => "Off, so a game in the background is not slowed down.";
        public static string US() => "background_fps_limit";
        public static string UT() => "G-SYNC";
        public static string Ut() => "G-SYNC for fullscreen and windowed games.";
        public static string UU() => "gsync";
        public static string Uu() => "Preferred refresh rate";
        public static string UV() => "Highest available: games run at the monitor's top refresh rate.";
        public static string Uv() => "refresh_rate";
        public static string UW() => "Image scaling";
        public static string Uw() => "Off: the picture stays at native resolution.";
        public static string UX() => "image_scaling";
        public static string UY() => "Anisotropic filtering";
        public static string Uy() => "Left to the game, which sets it per texture.";
        public static string UZ() => "anisotropic_filtering";
        public static string uA() => "Anisotropic sample optimization";
        public static string ua() => "Fewer texture samples at steep angles, a little faster.";
        public static string uB() => "aniso_sample_opt";
        public static string ub() => "Negative LOD bias";
        public static string uC() => "Clamp: keeps textures from shimmering.";
        public static string uc() => "lod_bias_clamp";
        public static string uD() => "Trilinear optimization";
        public static string ud() => "Faster filtering between mipmap levels.";
        public static string uE() => "trilinear_opt";
        public static string ue() => "Texture filtering quality";
        public static string uF() => "High performance: the fastest filtering.";
        public static string uf() => "texture_quality";
        public static string uG() => "DSR factors";
        public static string ug() => "Off: no rendering above your screen's resolution.";
        public static string uH() => "dsr";
        public static string uI() => "FXAA";
        public static string ui() => "Off: the game's own antialiasing looks better.";
        public static string uJ() => "fxaa";
        public static string uj() => "Gamma correction";
        public static string uK() => "Off: saves a little antialiasing work.";
        public static string uk() => "aa_gamma";
        public static string uL() => "Transparency antialiasing";
        public static string ul() => "Off: smooths foliage and fences at a high cost.";
        public static string uM() => "aa_transparency";
        public static string um() => "MFAA";
        public static string uN() => "Off: it can blur moving edges.";
        public static string un() => "mfaa";
        public static string uo() => "Ambient occlusion";
        public static string uP() => "Off: the driver's version costs frames.";
        public static string up() => "ambient_occlusion";
        public static string uQ() => "Image sharpening";
        public static string uq() => "Off: leave sharpening to the game or DLSS.";
        public static string uR() => "sharpening";
        public static string uS() => "Shader cache size";
        public static string us() => "Unlimited: fewer stutters from shaders being built again.";
        public static string uT() => "shader_cache";
        public static string uU() => "Preferred graphics processor";
        public static string uu() => "The NVIDIA GPU, on laptops with two graphics chips.";
        public static string uV() => "preferred_gpu";
        public static string UD() => "Checking the NVIDIA driver…";
        public static string Ud() => "NVIDIA driver settings";
        public static string UE() => "Apply selected";
        public static string Ue() => "Select all";
        public static string UF() => "All settings selected";
        public static string aaC() => "nvidia_status";
        public static string aac() => "available";
        public static string aaD() => "ready";
        public static string mi() => "note";
        /// <summary>
        /// aaE, 24 and aae read "All 24 settings can be applied".
        /// </summary>
        public static string aaE() => "All ";
        public static string aae() => " settings can be applied";
        public static string aad() => "No NVIDIA driver found; these settings need an NVIDIA GPU.";
        public static string aAX() => "Select at least one setting.";
        public static string aAY() => " NVIDIA settings to the global driver profile?";
        public static string aAy() => "NVIDIA settings";
        public static string aAZ() => "nvidia_apply";
        public static string Mx() => "value";
        public static string mX() => "ok";
        /// <summary>
        /// aaA, 12 and aaB read "Applied 12 NVIDIA settings".
        /// </summary>
        public static string aaA() => "Applied ";
        public static string aaa() => "applied";
        public static string aaB() => " NVIDIA settings";
        public static string aAz() => "Some settings failed (";
        public static string aab() => "Could not apply NVIDIA settings: ";

        // app-net/Rendara.App/Pages/NetworkPage.cs
        public static string tm() => "Adapters, DNS, latency and quick fixes";
        public static string tN() => "Pick a provider, or Automatic to use your router's DNS.";
        // DNS providers: pill values = what the engine's dns_set takes and the names dns_bench gives its servers
        public static string tn() => "Automatic";
        public static string tO() => "Cloudflare";
        public static string to() => "Google";
        public static string tP() => "Quad9";
        public static string tp() => "OpenDNS";
        public static string tQ() => "AdGuard";
        public static string tq() => "DNS";
        public static string tR() => "Run benchmark";
        public static string Oz() => Extra.Oz;
        public static string tr() => "Ping, jitter and packet loss to your router and game servers.";
        public static string tS() => "Latency";
        public static string ts() => "Test latency";
        public static string tT() => "Quick fixes";
        public static string tt() => "\uE71C";
        public static string tU() => "Flush DNS cache";
        public static string tu() => "Clears cached name lookups; fixes sites or servers that stopped resolving.";
        public static string tV() => "Run";
        public static string zW() => "Flushing DNS";
        public static string zw() => "dns_flush";
        public static string zX() => "DNS cache flushed";
        public static string tv() => "Renew IP address";
        public static string tW() => "Releases and renews the adapter's IP lease.";
        public static string tz() => "Renewing the IP address";
        public static string UA() => "ip_renew";
        public static string Ua() => "IP address renewed";
        public static string tw() => "Reset network stack";
        public static string tX() => "Resets Winsock and TCP/IP to their defaults. Needs a restart.";
        public static string tx() => "Reset";
        public static string zx() => "Reset Winsock and the TCP/IP stack? Windows must restart afterwards.";
        public static string zY() => "Reset network";
        public static string zy() => "Resetting the network stack";
        public static string zZ() => "net_reset";
        public static string tY() => "Speed test";
        public static string ty() => "Opens a speed test in your browser.";
        public static string zz() => "https://www.speedtest.net/";
        public static string tZ() => "Network tweaks";
        public static string aAC() => "Reading network adapters…";
        public static string aAc() => "network_info";
        public static string aAD() => "adapters";
        public static string aAd() => "No connected network adapter found.";
        public static string aAE() => "wifi";
        public static string aAe() => "\uE701";
        public static string aAF() => "ssid";
        public static string rv() => "ip";
        public static string aAf() => "Gateway";
        public static string aAG() => "gateway";
        public static string aAg() => "Link speed";
        public static string aAH() => "speed";
        public static string aAh() => "dns";
        public static string aAI() => "signal";
        public static string aAi() => "Wi-Fi adds latency and jitter; use a cable for competitive games.";
        public static string aAJ() => "Could not read network adapters: ";
        public static string aAj() => "Switch DNS to ";
        public static string aAK() => "dns_set";
        public static string aAk() => "provider";
        public static string aAl() => "DNS set back to automatic.";
        /// <summary>
        /// aAL and a provider read "DNS switched to Cloudflare".
        /// </summary>
        public static string aAL() => "DNS switched to ";
        public static string aAM() => "Testing DNS servers…";
        public static string aAm() => "DNS benchmark";
        public static string aAN() => "dns_bench";
        public static string aAn() => "servers";
        public static string aAA() => "ms";
        public static string aAO() => "fastest";
        public static string aAo() => "#3F3F46";
        public static string aAP() => "120";
        public static string rR() => "70";
        public static string aAp() => "timeout";
        public static string aAQ() => "Fastest: ";
        public static string aAq() => "Use ";
        public static string aAR() => "Measuring latency…";
        public static string aAr() => "Latency test";
        public static string aAS() => "latency_test";
        public static string aAs() => "targets";
        public static string QR() => "avg";
        /// <summary>
        /// aAb and aAU hold the same text, and aac repeats EA. Each copy is a separate entry, so
        /// editing one leaves the other unchanged.
        /// </summary>
        public static string aAb() => "jitter";
        public static string aAB() => "loss";
        public static string aAT() => "host";
        public static string aAt() => "ping";
        public static string aAU() => "jitter";
        public static string aAu() => "packet loss";
        public static string aAa() => "Router";
        public static string aAV() => "Connection looks healthy.";
        public static string aAv() => "Your router or Wi-Fi adds delay: try a cable or restart the router.";
        public static string aAW() => "Packet loss detected: check the cable or Wi-Fi, then your ISP.";
        public static string aAw() => "High jitter: close downloads and streams while playing.";

        // Rendara/Pages/NowPlaying.cs
        public static string db() => "#0B0A10";
        public static string dC() => "#1B1822";
        public static string dc() => "#2A2533";
        public static string dD() => "#C4B5FD";
        public static string dd() => "#C9C4D9";
        public static string dE() => "#33FFFFFF";
        public static string de() => "0:00";
        public static string dF() => "#8A85A0";
        public static string df() => "\uE892";
        public static string dG() => "#0B0A11";
        public static string dg() => "\uE893";
        public static string dH() => "#A09BB4";
        public static string dI() => "#22FFFFFF";
        public static string di() => "Close (Esc)";
        public static string dK() => ":";
        public static string dk() => "00";
        public static string dL() => "Nothing playing";
        public static string dl() => "Start music in any app";
        public static string dM() => "NOW PLAYING";
        public static string dm() => "Playing on ";
        public static string dN() => "\uE769";
        public static string dn() => "Looking for lyrics…";
        public static string dO() => "Instrumental";
        public static string dP() => "♪";
        public static string @do() => "No lyrics found for this song";
        public static string dp() => "#D9FFFFFF";

        // ui/Pages/SettingsPage.cs
        public static string vP() => "Settings";
        public static string vp() => "Options, license and change history";
        public static string VV() => "License";
        public static string WA() => "Options";
        public static string Wa() => "Revert every tweak automatically if Rendara is uninstalled";
        public static string WB() => "Keep running in the tray";
        public static string Wb() => "Closing the window keeps overlays and automation running";
        public static string WC() => "Animations";
        public static string Wc() => "Smooth transitions and gauges";
        public static string WD() => "\uE8FC";
        public static string Wd() => "Windows version";
        /// <summary>
        /// WE, SQ and We read "Detected: Windows 11. Change it only if detection is wrong."
        /// </summary>
        public static string WE() => "Detected: ";
        public static string SQ() => "Windows 11";
        public static string Sp() => "Windows 10";
        public static string We() => ". Change it only if detection is wrong.";
        public static string WF() => "winver";
        public static string Wf() => "Automation";
        public static string WG() => "Scheduled clean-up";
        public static string Wg() => "Runs the default clean-up items in the background";
        public static string WH() => "\uEC92";
        public static string Wh() => "Clean every";
        public static string WI() => "How often the scheduled clean-up runs";
        public static string Wi() => "clean_days";
        public static string WJ() => "1";
        public static string Wj() => "7";
        public static string pI() => Extra.pI;
        public static string WK() => "Daily";
        public static string Wk() => "Weekly";
        public static string WL() => "Monthly";
        public static string Wl() => "Free RAM automatically";
        public static string WM() => "Empties standby memory when usage stays high";
        public static string Wm() => "Free RAM above";
        public static string WN() => "Usage that must last 30 s before RAM is freed";
        public static string Wn() => "Aggressive Game Boost";
        public static string WO() => "Also pauses background apps and services while boosting";
        public static string Wo() => "Alerts";
        public static string WP() => "\uEA8F";
        public static string Wp() => "Temperature and RAM alerts";
        public static string WQ() => "Notify when a limit is exceeded for 10 seconds";
        public static string Wq() => "GPU temperature";
        public static string WR() => "Alert above this temperature";
        public static string Wr() => "CPU temperature";
        public static string WS() => "Alert when the CPU runs hotter than this";
        public static string Ws() => "RAM usage";
        public static string WT() => "Alert above this share of memory";
        public static string Wt() => "Safety";
        public static string WU() => "Restore point";
        public static string Wu() => "Create a Windows restore point now";
        public static string WV() => "Create";
        public static string vr() => "\uE7A7";
        public static string Wv() => "Put every setting Rendara changed back";
        public static string sC() => "Revert all";
        public static string WW() => "System Restore";
        public static string Ww() => "Open Windows System Restore";
        /// <summary>
        /// rstrui.exe is the Windows System Restore wizard that WW and Ww name.
        /// </summary>
        public static string aar() => "rstrui.exe";
        public static string WX() => "History";
        public static string Wx() => "Files";
        public static string WY() => "Log file";
        public static string Wy() => "What Rendara did, for support";
        public static string aaS() => "notepad.exe";
        public static string WZ() => "\uE838";
        public static string Wz() => "Data folder";
        public static string wA() => "Settings, logs and caches";
        /// <summary>
        /// This uses the same pack form for a single file. The logo resolves only if it is built
        /// into the Rendara assembly as a resource.
        /// </summary>
        public static string Fm() => "pack://application:,,,/Rendara;component/Assets/logo.png";
        public static string wa() => "Rendara";
        public static string wB() => "Game-PC optimizer for Windows";
        public static string vQ() => "No changes yet";
        public static string vq() => "Tweaks you turn on or revert will show up here";
        public static string Rn() => "Today ";
        /// <summary>
        /// This is the 24-hour clock with leading zeros, so 9:05 am prints as 09:05. Rn and Ro end
        /// in a space, so the result reads "Today 09:05".
        /// </summary>
        public static string RO() => "HH:mm";
        public static string Ro() => "Yesterday ";
        /// <summary>
        /// d has no leading zero, and MMM is the month's short name in the current culture, so the
        /// text follows the user's language settings.
        /// </summary>
        public static string QL() => "d MMM yyyy, HH:mm";
        public static string vR() => "Changed since";
        public static string ND() => "Undo";
        public static string vs() => "Turned on";
        public static string vS() => "Reverted";
        public static string vT() => "Show older (";
        public static string aat() => "restore_info";
        public static string aaU() => "last";
        public static string FP() => " · ";
        public static string aau() => "count";
        /// <summary>
        /// A count goes before this: "3 restore points". FP separates parts with a middle dot and a
        /// space on each side.
        /// </summary>
        public static string aaV() => " restore points";
        public static string aaw() => "Turning on uninstall clean-up";
        public static string aaX() => "uninstall_hook_on";
        public static string aax() => "exe";
        public static string aav() => "Turning off uninstall clean-up";
        public static string aaW() => "uninstall_hook_off";
        public static string vG() => "No license key";
        public static string vg() => "Enter a key when Rendara starts";
        public static string vv() => "License key";
        public static string vu() => "License key •••• ";
        public static string vV() => " (saved on this PC)";
        public static string vw() => "Lifetime · since ";
        public static string th() => " (";
        public static string Vw() => "Trial, no end date";
        public static string vW() => "Never expires";
        /// <summary>
        /// The leading space is there because this follows a device count.
        /// </summary>
        public static string vX() => " devices";
        public static string vx() => "Get support code";
        public static string vY() => "Deactivate";
        public static string vy() => "This PC";
        public static string vZ() => "Deactivate to move the license to another PC";
        // licence status values (the server's `status`)
        public static string vt() => "active";
        public static string vB() => "Active";
        public static string Vy() => "grace";
        public static string vA() => "Grace period";
        public static string VZ() => "expired";
        public static string va() => "Expired";
        public static string Vz() => "revoked";
        public static string fo() => "Revoked";
        public static string vU() => "Unknown";
        /// <summary>
        /// The code goes between this and aaT: "Support code: " + code + " (valid for a few
        /// minutes)".
        /// </summary>
        public static string aas() => "Support code: ";
        public static string aaT() => " (valid for a few minutes)";
        public static string vz() => "Deactivate this PC? Rendara will close.";

        // Rendara/Pages/ExtraPage.cs
        // the entries (sub keys are case labels; bJ, bK, bv, bw, bx are declared)
        public static string OZ() => Extra.OZ;
    }
}
