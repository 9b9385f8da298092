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
            "ms" + // H
            "Turn a switch on to apply a tweak; turn it off to put that part of Windows back." + // h
            "Loading…" + // I
            "Something failed." + // i
            "One moment…" + // J
            "Learn more" + // j
            "Show details" + // K
            "Hidden" + // k
            "Continue" + // L
            "Not available" + // l
            "Changes that need a restart take effect when you restart it." + // M
            "Copy text" + // m
            "Restart needed." + // N
            "Remove" + // n
            "Done" + // O
            "Apply" + // o
            "Reset" + // P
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
            "On" + // aJ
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
            "expanded" + // @as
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
            "Accent" + // CL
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
            "#C4B5FD" + // Ct
            "#241F33" + // CU
            "#B4B0C4" + // Cu
            "#1B1723" + // CV
            "#7DD3FC" + // Cv
            "Tone" + // CW
            "|" + // Cw
            "\uE8FB" + // CX
            "\uE711" + // Cx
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

        static ahi()
        {
            cqc = new string[355];
            cqb = Encoding.UTF8.GetBytes(Declared);
        }

        // A/B.cs
        public static string fg() => "product";
        public static string fH() => "v1/support-code";
        public static string xK() => "/";
        public static string xk() => "localhost";
        public static string xL() => "127.0.0.1";
        public static string xl() => "[::1]";
        public static string xM() => "https";
        public static string xm() => "The license server address must use HTTPS.";
        public static string xN() => "application/json";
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
        public static string LQ() => " — ";
        public static string dj() => "playpause";
        public static string Ub() => "next";
        public static string UB() => "prev";
        public static string aBi() => "media command ";
        public static string Nj() => " failed: ";
        public static string aBJ() => "media seek failed: ";

        // Core/GameIcons.cs
        public static string iz() => ".lnk";
        public static string JA() => "WScript.Shell";
        public static string Ja() => "CreateShortcut";
        public static string JB() => "TargetPath";
        public static string Jb() => "IconLocation";
        public static string JC() => ":\\";
        public static string iZ() => "bcc18b79-ba16-442f-80c4-8a59c30c463b";
        public static string Jc() => "Uninstall";
        public static string JD() => "Readme";
        public static string Jd() => "Manual";
        public static string JE() => "Website";
        public static string Je() => "Server";
        public static string JF() => "Editor";
        public static string aBf() => "*.lnk";
        public static string aBG() => "*.url";
        public static string Qu() => "known_games";
        public static string QV() => "found";
        public static string Qv() => "path";
        public static string aBg() => "game icons: ";
        public static string yD() => "pack://application:,,,/Rendara;component/Assets/Games/";
        public static string yd() => "game icon ";

        // RendaraCs/Core/GamePresets.cs
        public static string Jf() => "Fortnite";
        public static string JI() => "FortniteClient-Win64-Shipping";
        public static string Ji() => "Easy Anti-Cheat + BattlEye";
        public static string JG() => "Rendering mode: Performance on mid-range GPUs";
        public static string Jg() => "In DirectX 12, turn off Nanite, Lumen and ray tracing";
        public static string JH() => "Turn on NVIDIA Reflex Low Latency (On + Boost)";
        public static string Jh() => "Let shader pre-compilation finish before you queue";
        public static string JJ() => "Fortnite runs Easy Anti-Cheat and BattlEye; keep the Epic launcher open";
        public static string Ic() => "Valorant";
        public static string JL() => "VALORANT";
        public static string Jl() => "VALORANT-Win64-Shipping";
        public static string JM() => "Riot Vanguard";
        public static string Jj() => "Multithreaded Rendering: On";
        public static string JK() => "Material, Texture and Detail Quality: Low";
        public static string Jk() => "Turn on Raw Input Buffer";
        public static string Jm() => "Vanguard starts with Windows: restart after installing. VAN errors can ask for TPM 2.0, Secure Boot, IOMMU or Memory Integrity";
        public static string JN() => "FiveM";
        public static string JP() => "Cfx.re adhesive";
        public static string Jn() => "Clear the FiveM cache folder after big updates";
        public static string JO() => "Install the game on an SSD";
        public static string Jo() => "Lower Extended Distance Scaling in the GTA V settings";
        public static string Jp() => "FiveM starts its own game process, so process priority is left alone";
        public static string JQ() => "Roblox";
        public static string Jr() => "Roblox Player";
        public static string JS() => "RobloxPlayerBeta";
        public static string Js() => "Hyperion (Byfron)";
        public static string Jq() => "Raise Maximum Frame Rate in the Roblox settings";
        public static string JR() => "Set Graphics Quality to manual, around 5";
        public static string JT() => "Roblox caps FPS at 60 until you raise Maximum Frame Rate";
        public static string Jt() => "Counter-Strike 2";
        public static string JW() => "cs2";
        public static string Jw() => "Valve Anti-Cheat (VAC)";
        public static string JU() => "Play in exclusive fullscreen at your native refresh rate";
        public static string Ju() => "Boost Player Contrast: Enabled";
        public static string JV() => "Multisampling: 2x or 4x MSAA for steady frame times";
        public static string Jv() => "Wait for Vertical Sync: Disabled";
        public static string JX() => "VAC: Rendara changes only Windows settings, never the game files";
        public static string Jx() => "Apex Legends";
        public static string JY() => "+fps_max 0 -novid";
        public static string ja() => "r5apex_dx12";
        public static string jB() => "Easy Anti-Cheat";
        public static string Jy() => "Cap FPS a few frames below your refresh rate";
        public static string JZ() => "Texture Streaming Budget: fit it to your VRAM";
        public static string Jz() => "Adaptive Resolution FPS Target: 0 (off)";
        public static string jA() => "Adaptive Supersampling: Off";
        public static string ID() => "League of Legends";
        public static string jb() => "Wait for Vertical Sync: Off";
        public static string jC() => "Frame Rate Cap: Uncapped or 240";
        public static string jc() => "Turn off the Riot Client overlay in game";
        public static string jD() => "League also needs Riot Vanguard (since 2024)";
        public static string Id() => "Call of Duty: Warzone";
        public static string jF() => "Call of Duty";
        public static string jf() => "Warzone";
        public static string jG() => "cod";
        public static string jg() => "Ricochet";
        public static string jd() => "On-Demand Texture Streaming: Off on slow internet";
        public static string jE() => "VRAM Scale Target: 80-90 %";
        public static string je() => "Upscaling: DLSS or FSR Quality";
        public static string jH() => "Ricochet needs TPM 2.0 and Secure Boot for current titles";
        public static string jh() => "PUBG BATTLEGROUNDS";
        public static string jj() => "TslGame";
        public static string jK() => "BattlEye";
        public static string jI() => "Screen Scale: 100";
        public static string ji() => "Anti-Aliasing Ultra, everything else Very Low";
        public static string jJ() => "Use DirectX 11 Enhanced";
        public static string jk() => "Escape from Tarkov";
        public static string jm() => "Tarkov";
        public static string jN() => "EscapeFromTarkov";
        public static string jL() => "Only use physical cores: try it on";
        public static string jl() => "Automatic RAM Cleaner: On with 16 GB of RAM";
        public static string jM() => "Mip Streaming: On";
        public static string jn() => "Tarkov is CPU-bound; its priority is set to Above normal";
        public static string jO() => "Dead by Daylight";
        public static string jQ() => "DeadByDaylight-Win64-Shipping";
        public static string jo() => "Anti-Aliasing: Off or Low";
        public static string jP() => "FPS limit 120 (unlock it in the settings)";
        public static string jp() => "Close the overlays you don't use";
        public static string jq() => "Minecraft";
        public static string jT() => "Minecraft Launcher";
        public static string jt() => "%ProgramFiles(x86)%\\Minecraft Launcher\\MinecraftLauncher.exe";
        public static string jU() => "%ProgramFiles%\\Minecraft Launcher\\MinecraftLauncher.exe";
        public static string ju() => "javaw";
        public static string jV() => "Server-side anti-cheat";
        public static string jR() => "Install Sodium (Fabric) for a much higher FPS";
        public static string jr() => "Give Java 4-8 GB of RAM in the launcher";
        public static string jS() => "Render Distance: 12 chunks";
        public static string js() => "VSync: Off, Max Framerate: Unlimited";
        public static string jv() => "Java Edition runs as javaw.exe, which other Java apps share, so priority is left alone";
        public static string jW() => "Overwatch 2";
        public static string jY() => "Overwatch";
        public static string jy() => "Blizzard anti-cheat";
        public static string jw() => "Reduce Buffering: On";
        public static string jX() => "NVIDIA Reflex: Enabled + Boost";
        public static string jx() => "Render Scale: 100 %";
        public static string jZ() => "ELDEN RING";
        public static string Kb() => "eldenring";
        public static string jz() => "Ray Tracing Quality: Off";
        public static string KA() => "Grass Quality: Low";
        public static string Ka() => "Motion Blur: Off";
        public static string KB() => "Shadow Quality: Medium";
        public static string KC() => "Rust";
        public static string Kc() => "RustClient";
        public static string KD() => "Marvel Rivals";
        public static string KF() => "MarvelRivals";
        public static string Kf() => "Marvel-Win64-Shipping";
        public static string KG() => "NetEase Anti-Cheat";
        public static string Kd() => "Turn off Lumen Global Illumination";
        public static string KE() => "Super Resolution: DLSS or FSR Quality";
        public static string Ke() => "Frame Generation: Off in competitive";
        public static string Kg() => "Rainbow Six Siege";
        public static string Ki() => "Rainbow Six";
        public static string KJ() => "RainbowSix";
        public static string KH() => "Render Scaling: 100";
        public static string Kh() => "Frame Rate Limit: Off";
        public static string KI() => "Shadow Quality: Low";
        public static string Kj() => "Destiny 2";
        public static string KM() => "Destiny2";
        public static string Km() => "destiny2";
        public static string KK() => "Framerate Cap at your refresh rate";
        public static string Kk() => "Depth of Field: Off";
        public static string KL() => "Chromatic Aberration: Off";
        public static string Kl() => "Keep the shader cache on an SSD";
        public static string KN() => "The Finals";
        public static string KP() => "THE FINALS";
        public static string Kp() => "Discovery";
        public static string Kn() => "Global Illumination: Static (RTXGI off)";
        public static string KO() => "Use DLSS/FSR Quality, not Performance";
        public static string Ko() => "Let the shaders compile in the menu first";
        public static string KQ() => "ARC Raiders";
        public static string Kq() => "Arc Raiders";
        public static string KR() => "PioneerGame";
        public static string Kr() => "Battlefield 6";
        public static string KU() => "bf6";
        public static string Ku() => "EA Javelin";
        public static string KS() => "Future Frame Rendering: On";
        public static string Ks() => "High Fidelity Objects: Low";
        public static string KT() => "Performance overlay: Off";
        public static string Kt() => "Sun Shadows: Medium";
        public static string KV() => "EA Javelin needs Secure Boot turned on in UEFI";
        public static string Kv() => "Delta Force";
        public static string KX() => "DeltaForceClient-Win64-Shipping";
        public static string Kx() => "ACE (Anti-Cheat Expert)";
        public static string KW() => "Limit FPS to your monitor's refresh rate";
        public static string Kw() => "Turn off motion blur";
        public static string KY() => "ACE loads a kernel driver; overlays and injectors may be blocked";
        public static string Ky() => "Team Fortress 2";
        public static string KZ() => "-novid -nojoy -high";
        public static string kb() => "tf_win64";
        public static string Kz() => "Multicore Rendering: On";
        public static string kA() => "Motion Blur: Disabled";
        public static string ka() => "Cap FPS with fps_max in the console";
        public static string kB() => "Use the 64-bit client";
        public static string kC() => "Deadlock";
        public static string kE() => "deadlock";
        public static string kc() => "Anti-Aliasing: FXAA";
        public static string kD() => "Shadows: Medium";
        public static string kd() => "Max FPS: uncapped";
        public static string ke() => "Dota 2";
        public static string kF() => "-dx11 -novid -high";
        public static string kg() => "dota2";
        public static string kf() => "Rendering API: DirectX 11 or Vulkan";
        public static string kG() => "Max FPS: 240";
        public static string kH() => "EA SPORTS FC 26";
        public static string ki() => "EA SPORTS FC";
        public static string kJ() => "FC 26";
        public static string kj() => "FC26";
        public static string kh() => "Strand-based hair: Off";
        public static string kI() => "Frame rate: 120 or Unlimited";
        public static string kK() => "EA Javelin anti-cheat: overlays and injectors are blocked";
        public static string kk() => "DayZ";
        public static string km() => "DayZ_x64";
        public static string kL() => "Object Detail: Low";
        public static string kl() => "Terrain Detail: Low";
        public static string kM() => "Add -cpuCount to the Steam launch options";
        public static string kN() => "Fall Guys";
        public static string kP() => "FallGuys_client_game";
        public static string kn() => "V-Sync: Off";
        public static string kO() => "Resolution Scaling: 100 %";
        public static string ko() => "Close browsers running in the background";
        public static string kp() => "Grand Theft Auto V";
        public static string kr() => "GTA5";
        public static string kS() => "BattlEye (GTA Online)";
        public static string kQ() => "Grass Quality: Normal";
        public static string kq() => "MSAA: Off";
        public static string kR() => "Frame Scaling Mode: Off";
        public static string ks() => "Halo Infinite";
        public static string ku() => "HaloInfinite";
        public static string kT() => "Minimum Frame Rate target: Off";
        public static string kt() => "Async Compute: On";
        public static string kU() => "Simulation Quality: Low";
        public static string kV() => "Hunt: Showdown 1896";
        public static string kX() => "Hunt Showdown";
        public static string kx() => "HuntGame";
        public static string kv() => "Vsync: Off";
        public static string kW() => "Anti-Aliasing: SMAA";
        public static string kw() => "Texture Streaming: On";
        public static string kY() => "Delete the shader cache after engine updates";
    }
}
