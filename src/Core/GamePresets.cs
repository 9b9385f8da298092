/*
 * Defines a fixed catalogue of game presets, each one a bundle of public fields filled by an
 * object initializer inside a single static list. Every text value, from names and executable
 * names to tips and notes, comes from a call to a method on aba.ahi made while the list is built,
 * so the catalogue holds no string literals. The list is built once per process, no later than the
 * first read of All. After that, the same instances are shared by every caller. Each entry sets
 * only the fields that differ from the defaults declared on the class, and those defaults supply
 * everything else.
 */
namespace Rendara.Core;

/// <summary>Curated presets — one-click profiles for popular titles.</summary>
public sealed class GamePreset
{
    /// <summary>
    /// Every entry in All sets Name; a preset created elsewhere without it leaves Name null.
    /// </summary>
    public string Name;
    /// <summary>
    /// Every entry in All sets Exe; in the entries named by aba.ahi.JN() and aba.ahi.ID() it comes
    /// from the same call as Name, so the two values match there.
    /// </summary>
    public string Exe;
    /// <summary>
    /// Starts as an empty array rather than null, so callers can loop over it without a null check.
    /// Entries in All give it one or two values, sometimes from the same call as Name and sometimes
    /// from a different one.
    /// </summary>
    public string[] Find = new string[0];
    /// <summary>
    /// Stays empty in all but one entry of All: the one named by aba.ahi.jq(), which supplies two
    /// values.
    /// </summary>
    public string[] Paths = new string[0];
    /// <summary>
    /// Defaults to 3. Entries in All override it only with 0 or 6, so 0, 3 and 6 are the only
    /// values the catalogue holds.
    /// </summary>
    public int Priority = 3;
    /// <summary>
    /// Several entries take this from the same call (aba.ahi.jB(), jK(), Jw() and JM() each recur),
    /// so presets with equal AntiCheat values can be grouped by comparing strings.
    /// </summary>
    public string AntiCheat;
    /// <summary>
    /// True in four entries of All. The two entries that set WantsMemInt are among them, and both
    /// take AntiCheat from aba.ahi.JM().
    /// </summary>
    public bool Kernel;
    /// <summary>
    /// Field initializers run before the object initializer's assignments, so aba.ahi.a() is called
    /// for every preset and its result is then replaced in the three entries that set Launch.
    /// </summary>
    public string Launch = aba.ahi.a();
    public bool NoFso;
    public bool WantsMemInt;
    /// <summary>
    /// Every entry sets Note, and many use aba.ahi.a(), the same call that seeds Launch by default.
    /// </summary>
    public string Note;
    /// <summary>
    /// Empty by default. Only the entry named by aba.ahi.KC() leaves it that way; the others list
    /// two to four values, and calls such as aba.ahi.JH() recur across several presets.
    /// </summary>
    public string[] Tips = new string[0];

    /// <summary>
    /// readonly fixes only the reference. The list can still be added to or cleared, and its
    /// GamePreset objects expose public fields, so a change made by any caller is seen by every
    /// other caller.
    /// </summary>
    public static readonly List<GamePreset> All = new()
    {
        new GamePreset {
            // Each block names its preset first and then sets only what it changes; any field it
            // leaves out keeps the default declared above.
            Name = aba.ahi.Jf(),
            Tips = new[]{ aba.ahi.JG(), aba.ahi.Jg(), aba.ahi.JH(), aba.ahi.Jh() },
            Find = new[]{ aba.ahi.Jf() },
            Exe = aba.ahi.JI(), AntiCheat = aba.ahi.Ji(),
            Note = aba.ahi.JJ() },
        new GamePreset {
            Name = aba.ahi.Ic(), NoFso = true,
            Tips = new[]{ aba.ahi.Jj(), aba.ahi.JH(), aba.ahi.JK(), aba.ahi.Jk() },
            Find = new[]{ aba.ahi.JL() },
            Exe = aba.ahi.Jl(), AntiCheat = aba.ahi.JM(),
            Kernel = true, WantsMemInt = true,
            Note = aba.ahi.Jm() },
        new GamePreset {
            Name = aba.ahi.JN(), Priority = 0,
            Tips = new[]{ aba.ahi.Jn(), aba.ahi.JO(), aba.ahi.Jo() },
            Find = new[]{ aba.ahi.JN() },
            Exe = aba.ahi.JN(), AntiCheat = aba.ahi.JP(),
            Note = aba.ahi.Jp() },
        new GamePreset {
            Name = aba.ahi.JQ(), Priority = 6,
            Tips = new[]{ aba.ahi.Jq(), aba.ahi.JR() },
            Find = new[]{ aba.ahi.Jr(), aba.ahi.JQ() },
            Exe = aba.ahi.JS(), AntiCheat = aba.ahi.Js(),
            Note = aba.ahi.JT() },
        new GamePreset {
            Name = aba.ahi.Jt(), NoFso = true,
            Tips = new[]{ aba.ahi.JU(), aba.ahi.Ju(), aba.ahi.JV(), aba.ahi.Jv() },
            Find = new[]{ aba.ahi.Jt() },
            Exe = aba.ahi.JW(), AntiCheat = aba.ahi.Jw(),
            Note = aba.ahi.JX() },
        new GamePreset {
            Name = aba.ahi.Jx(),
            Launch = aba.ahi.JY(),
            Tips = new[]{ aba.ahi.Jy(), aba.ahi.JZ(), aba.ahi.Jz(), aba.ahi.jA() },
            Find = new[]{ aba.ahi.Jx() },
            Exe = aba.ahi.ja(), AntiCheat = aba.ahi.jB(),
            Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.ID(), NoFso = true,
            Tips = new[]{ aba.ahi.jb(), aba.ahi.jC(), aba.ahi.jc() },
            Find = new[]{ aba.ahi.ID() },
            Exe = aba.ahi.ID(), AntiCheat = aba.ahi.JM(),
            Kernel = true, WantsMemInt = true,
            Note = aba.ahi.jD() },
        new GamePreset {
            Name = aba.ahi.Id(),
            Tips = new[]{ aba.ahi.jd(), aba.ahi.JH(), aba.ahi.jE(), aba.ahi.je() },
            Find = new[]{ aba.ahi.jF(), aba.ahi.jf() },
            Exe = aba.ahi.jG(), AntiCheat = aba.ahi.jg(),
            Kernel = true,
            Note = aba.ahi.jH() },
        new GamePreset {
            Name = aba.ahi.jh(),
            Tips = new[]{ aba.ahi.JH(), aba.ahi.jI(), aba.ahi.ji(), aba.ahi.jJ() },
            Find = new[]{ aba.ahi.jh() },
            Exe = aba.ahi.jj(), AntiCheat = aba.ahi.jK(),
            Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.jk(),
            Priority = 6, NoFso = true,
            Tips = new[]{ aba.ahi.jL(), aba.ahi.jl(), aba.ahi.JO(), aba.ahi.jM() },
            Find = new[]{ aba.ahi.jm() },
            Exe = aba.ahi.jN(), AntiCheat = aba.ahi.jK(),
            Note = aba.ahi.jn() },
        new GamePreset {
            Name = aba.ahi.jO(), NoFso = true,
            Tips = new[]{ aba.ahi.jo(), aba.ahi.jP(), aba.ahi.jp() },
            Find = new[]{ aba.ahi.jO() },
            Exe = aba.ahi.jQ(), AntiCheat = aba.ahi.jB(),
            Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.jq(), Priority = 0,
            Tips = new[]{ aba.ahi.jR(), aba.ahi.jr(), aba.ahi.jS(), aba.ahi.js() },
            Find = new[]{ aba.ahi.jT(), aba.ahi.jq() },
            Paths = new[]{ aba.ahi.jt(), aba.ahi.jU() },
            Exe = aba.ahi.ju(), AntiCheat = aba.ahi.jV(),
            Note = aba.ahi.jv() },
        new GamePreset {
            Name = aba.ahi.jW(), NoFso = true,
            Tips = new[]{ aba.ahi.Jy(), aba.ahi.jw(), aba.ahi.jX(), aba.ahi.jx() },
            Find = new[]{ aba.ahi.jY() },
            Exe = aba.ahi.jY(), AntiCheat = aba.ahi.jy(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.jZ(), NoFso = true,
            Tips = new[]{ aba.ahi.jz(), aba.ahi.KA(), aba.ahi.Ka(), aba.ahi.KB() },
            Find = new[]{ aba.ahi.jZ() },
            Exe = aba.ahi.Kb(), AntiCheat = aba.ahi.jB(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.KC(), Priority = 6,
            Find = new[]{ aba.ahi.Kc(), aba.ahi.KC() },
            Exe = aba.ahi.Kc(), AntiCheat = aba.ahi.jB(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.KD(),
            Tips = new[]{ aba.ahi.Kd(), aba.ahi.KE(), aba.ahi.JH(), aba.ahi.Ke() },
            Find = new[]{ aba.ahi.KD(), aba.ahi.KF() },
            Exe = aba.ahi.Kf(), AntiCheat = aba.ahi.KG(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.Kg(), NoFso = true,
            Tips = new[]{ aba.ahi.KH(), aba.ahi.Kh(), aba.ahi.KI() },
            Find = new[]{ aba.ahi.Ki() },
            Exe = aba.ahi.KJ(), AntiCheat = aba.ahi.jK(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.Kj(), NoFso = true,
            Tips = new[]{ aba.ahi.KK(), aba.ahi.Kk(), aba.ahi.KL(), aba.ahi.Kl() },
            Find = new[]{ aba.ahi.Kj(), aba.ahi.KM() },
            Exe = aba.ahi.Km(), AntiCheat = aba.ahi.jK(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.KN(),
            Tips = new[]{ aba.ahi.JH(), aba.ahi.Kn(), aba.ahi.KO(), aba.ahi.Ko() },
            Find = new[]{ aba.ahi.KP() },
            Exe = aba.ahi.Kp(), AntiCheat = aba.ahi.jB(),
            Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.KQ(),
            Tips = new[]{ aba.ahi.Kn(), aba.ahi.KO(), aba.ahi.JH() },
            Find = new[]{ aba.ahi.Kq() },
            Exe = aba.ahi.KR(), AntiCheat = aba.ahi.jB(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.Kr(),
            Tips = new[]{ aba.ahi.KS(), aba.ahi.Ks(), aba.ahi.KT(), aba.ahi.Kt() },
            Find = new[]{ aba.ahi.Kr() },
            Exe = aba.ahi.KU(), AntiCheat = aba.ahi.Ku(),
            Kernel = true, Note = aba.ahi.KV() },
        new GamePreset {
            Name = aba.ahi.Kv(),
            Tips = new[]{ aba.ahi.KW(), aba.ahi.JH(), aba.ahi.Kw() },
            Find = new[]{ aba.ahi.Kv() },
            Exe = aba.ahi.KX(), AntiCheat = aba.ahi.Kx(), Note = aba.ahi.KY() },
        new GamePreset {
            Name = aba.ahi.Ky(), NoFso = true,
            Launch = aba.ahi.KZ(),
            Tips = new[]{ aba.ahi.Kz(), aba.ahi.kA(), aba.ahi.ka(), aba.ahi.kB() },
            Find = new[]{ aba.ahi.Ky() },
            Exe = aba.ahi.kb(), AntiCheat = aba.ahi.Jw(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.kC(), NoFso = true,
            Tips = new[]{ aba.ahi.kc(), aba.ahi.kD(), aba.ahi.kd() },
            Find = new[]{ aba.ahi.kC() },
            Exe = aba.ahi.kE(), AntiCheat = aba.ahi.Jw(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.ke(), NoFso = true,
            Launch = aba.ahi.kF(),
            Tips = new[]{ aba.ahi.kf(), aba.ahi.kG() },
            Find = new[]{ aba.ahi.ke() },
            Exe = aba.ahi.kg(), AntiCheat = aba.ahi.Jw(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.kH(),
            Tips = new[]{ aba.ahi.kh(), aba.ahi.kI() },
            Find = new[]{ aba.ahi.ki(), aba.ahi.kJ() },
            Exe = aba.ahi.kj(), AntiCheat = aba.ahi.Ku(), Note = aba.ahi.kK() },
        new GamePreset {
            Name = aba.ahi.kk(), NoFso = true,
            Tips = new[]{ aba.ahi.kL(), aba.ahi.kl(), aba.ahi.kM() },
            Find = new[]{ aba.ahi.kk() },
            Exe = aba.ahi.km(), AntiCheat = aba.ahi.jK(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.kN(), NoFso = true,
            Tips = new[]{ aba.ahi.kn(), aba.ahi.kO(), aba.ahi.ko() },
            Find = new[]{ aba.ahi.kN() },
            Exe = aba.ahi.kP(), AntiCheat = aba.ahi.jB(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.kp(), Priority = 6, NoFso = true,
            Tips = new[]{ aba.ahi.kQ(), aba.ahi.kq(), aba.ahi.kR() },
            Find = new[]{ aba.ahi.kp() },
            Exe = aba.ahi.kr(), AntiCheat = aba.ahi.kS(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.ks(), NoFso = true,
            Tips = new[]{ aba.ahi.kT(), aba.ahi.kt(), aba.ahi.kU() },
            Find = new[]{ aba.ahi.ks() },
            Exe = aba.ahi.ku(), AntiCheat = aba.ahi.jB(), Note = aba.ahi.a() },
        new GamePreset {
            Name = aba.ahi.kV(), Priority = 6,
            Tips = new[]{ aba.ahi.kv(), aba.ahi.kW(), aba.ahi.kw() },
            Find = new[]{ aba.ahi.kX() },
            Exe = aba.ahi.kx(), AntiCheat = aba.ahi.jB(), Note = aba.ahi.kY() },
    };
}
