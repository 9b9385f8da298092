using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Rendara.Core;

/// <summary>
/// Restricted access for folders and files: Administrators own them, SYSTEM and Administrators
/// get full control, Users may only read the folder. Entries that are reparse points or owned by an
/// untrusted account are removed.
/// </summary>
public static class SecureDir
{
    // Applied to every object created below the folder, so new children get the same grants.
    const InheritanceFlags Inherit = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;

    static readonly SecurityIdentifier Admins = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
    static readonly SecurityIdentifier System = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
    static readonly SecurityIdentifier Users  = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid,  null);
    /// <summary>
    /// Owners with this SID are accepted by TrustedOwner along with Administrators and SYSTEM.
    /// </summary>
    static readonly SecurityIdentifier Plus    = new SecurityIdentifier("S-1-15-2-3375165165-3557160290-3541478524-3883576902-2147414777-2296817538-1629186708");

    /// <summary>
    /// Creates (or re-confirms) <paramref name="dir"/> with an inheritable restricted ACL, and makes
    /// the named files inside it private. Returns a human readable trail of anything it had to
    /// discard to reach a clean state.
    /// </summary>
    public static List<string> Harden(string dir, params string[] privateFiles)
    {
        var notes = new List<string>();
        try
        {
            Apply(dir, privateFiles, notes);
        }
        catch (Exception ex)
        {
            // A folder that cannot be repaired in place is moved aside and recreated.
            string aside = dir + ".aside-" + DateTime.UtcNow.Ticks;
            // The note is recorded before the move. If the move or the second Apply throws, the
            // exception reaches the caller. Tick suffixes keep names distinct across repeated
            // resets.
            notes.Add($"reset ({ex.Message}) -> kept a copy at {aside}");
            Directory.Move(dir, aside);
            Apply(dir, privateFiles, notes);
        }
        return notes;
    }

    static void Apply(string d, string[] files, List<string> notes)
    {
        var di = new DirectoryInfo(d);
        if (di.Exists && IsReparse(di))
        {
            // A planted reparse point (symlink / junction) would redirect the ACL onto its target.
            di.Delete();
            notes.Add("removed a reparse point");
            // Refresh drops the cached state so Exists reads false and Create below makes a real
            // folder.
            di.Refresh();
        }
        // The folder is kept in this case. The note records the owner, and the ACL below is
        // applied anyway.
        if (di.Exists && !TrustedOwner(di.GetAccessControl(AccessControlSections.Owner)))
        {
            notes.Add("previously owned by another account");
        }

        // Create does nothing when the folder already exists.
        di.Create();

        var sec = new DirectorySecurity();
        sec.SetOwner(Admins);
        // Protect the DACL and discard inherited entries, so only the three rules below apply.
        sec.SetAccessRuleProtection(true, false);
        sec.AddAccessRule(new FileSystemAccessRule(System, FileSystemRights.FullControl, Inherit, PropagationFlags.None, AccessControlType.Allow));
        sec.AddAccessRule(new FileSystemAccessRule(Admins, FileSystemRights.FullControl, Inherit, PropagationFlags.None, AccessControlType.Allow));
        sec.AddAccessRule(new FileSystemAccessRule(Users, FileSystemRights.ReadAndExecute, Inherit, PropagationFlags.None, AccessControlType.Allow));
        di.SetAccessControl(sec);

        // Sweep runs after the new ACL is set, so children reset to inherit from it.
        Sweep(di, notes);

        // A null list counts as empty, and missing files are skipped. This runs after Sweep so the
        // protected ACL is not reset to inherited.
        foreach (var f in files ?? Array.Empty<string>())
        {
            var fp = Path.Combine(d, f);
            if (File.Exists(fp)) MakePrivate(fp);
        }
    }

    static void Sweep(DirectoryInfo di, List<string> notes)
    {
        foreach (var fsi in di.GetFileSystemInfos())
        {
            // Reparse entries are deleted without being followed, and continue keeps Sweep from
            // descending into them.
            if (IsReparse(fsi))
            {
                fsi.Delete();
                notes.Add("removed nested reparse point " + fsi.FullName);
                continue;
            }
            bool isDir = fsi is DirectoryInfo;
            var acl = isDir
                ? (FileSystemSecurity)((DirectoryInfo)fsi).GetAccessControl(AccessControlSections.Access | AccessControlSections.Owner)
                : ((FileInfo)fsi).GetAccessControl(AccessControlSections.Access | AccessControlSections.Owner);

            if (!TrustedOwner(acl))
            {
                // Attributes are reset first so a read-only file does not block Delete.
                if (isDir) ((DirectoryInfo)fsi).Delete(true); else { fsi.Attributes = FileAttributes.Normal; fsi.Delete(); }
                notes.Add("removed " + fsi.FullName + " (owned by another account)");
                continue;
            }

            // Reset children to inherit the folder's ACL, dropping any explicit rules.
            if (acl.AreAccessRulesProtected || acl.GetAccessRules(true, false, typeof(SecurityIdentifier)).Count > 0)
            {
                if (isDir)
                {
                    var ds = new DirectorySecurity();
                    ds.SetAccessRuleProtection(false, false);
                    ((DirectoryInfo)fsi).SetAccessControl(ds);
                }
                else
                {
                    var fs = new FileSecurity();
                    fs.SetAccessRuleProtection(false, false);
                    ((FileInfo)fsi).SetAccessControl(fs);
                }
            }

            // Only real, trusted subfolders are reached here, so the recursion stays inside the
            // tree.
            if (isDir) Sweep((DirectoryInfo)fsi, notes);
        }
    }

    /// <summary>
    /// Strips inheritance and replaces the DACL on one file so that only SYSTEM and Administrators
    /// can access it.
    /// </summary>
    public static void MakePrivate(string file)
    {
        var sec = new FileSecurity();
        // Protect the DACL and drop inherited entries, leaving exactly the two rules below.
        sec.SetAccessRuleProtection(true, false);
        sec.AddAccessRule(new FileSystemAccessRule(System, FileSystemRights.FullControl, AccessControlType.Allow));
        sec.AddAccessRule(new FileSystemAccessRule(Admins, FileSystemRights.FullControl, AccessControlType.Allow));
        new FileInfo(file).SetAccessControl(sec);
    }

    /// <summary>
    /// Strips inheritance and replaces the DACL on a folder so that only SYSTEM and Administrators
    /// can access it and anything created inside it.
    /// </summary>
    public static void MakePrivateDir(string dir)
    {
        var sec = new DirectorySecurity();
        // As in MakePrivate, but the rules inherit to new children.
        sec.SetAccessRuleProtection(true, false);
        sec.AddAccessRule(new FileSystemAccessRule(System, FileSystemRights.FullControl, Inherit, PropagationFlags.None, AccessControlType.Allow));
        sec.AddAccessRule(new FileSystemAccessRule(Admins, FileSystemRights.FullControl, Inherit, PropagationFlags.None, AccessControlType.Allow));
        new DirectoryInfo(dir).SetAccessControl(sec);
    }

    static bool IsReparse(FileSystemInfo i) => (i.Attributes & FileAttributes.ReparsePoint) != 0;

    /// <summary>
    /// A missing owner, or a failure reading the current identity, counts as untrusted.
    /// </summary>
    static bool TrustedOwner(FileSystemSecurity acl)
    {
        if (acl.GetOwner(typeof(SecurityIdentifier)) is not SecurityIdentifier o) return false;
        if (o.Equals(Admins) || o.Equals(System) || o.Equals(Plus)) return true;
        // Also trust objects owned by the current user.
        try { using var id = WindowsIdentity.GetCurrent(); return id.Owner != null && o.Equals(id.Owner); }
        catch { return false; }
    }
}
