/*
 * Checks whether the current Windows account holds a given set of file system rights on a file or
 * directory by reading its access control list. A single process-wide instance captures the
 * account's identity and group membership on first use and reuses them for every check. Both
 * HasAccess overloads fetch the ACL rules as security identifiers and pass them to one evaluator,
 * which lets deny beat allow and explicit rules beat inherited ones.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TalbeRia.Infrastructure
{
    public class CurrentUserSecurity
    {
        #region Private Fields

        #region Private Fields

        private WindowsIdentity _currentUser;
        private WindowsPrincipal _currentPrincipal;

        #endregion

        /// <summary>
        /// Lazy defers construction until Instance is first read and, in its default thread-safe
        /// mode, builds the object only once.
        /// </summary>
        private static readonly Lazy<CurrentUserSecurity> _securityHelperHolder =
           new Lazy<CurrentUserSecurity>(() => new CurrentUserSecurity());
        #endregion


        #region Constructor

        private CurrentUserSecurity()
        {
            this._currentUser = WindowsIdentity.GetCurrent();
            this._currentPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
        }

        #endregion

        #region Public properties


        public static CurrentUserSecurity Instance
        {
            get { return _securityHelperHolder.Value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Any exception while reading or evaluating the ACL yields false, so an unreadable
        /// directory counts as no access.
        /// </summary>
        public bool HasAccess(
            System.IO.DirectoryInfo directory, FileSystemRights right)
        {
            // Get the collection of authorization rules that apply to the directory.
            try
            {
                var acl = directory.GetAccessControl();
                // The two true arguments include both explicit and inherited rules, and requesting
                // SecurityIdentifier makes every identity a SID, which the casts in the evaluator
                // depend on.
                AuthorizationRuleCollection acl1 = acl.GetAccessRules(true, true,
                    typeof(SecurityIdentifier));
                return HasFileOrDirectoryAccess(right, acl1);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public bool HasAccess(
            System.IO.FileInfo file, FileSystemRights right)
        {
            // Get the collection of authorization rules that apply to the file.
            var acl = file.GetAccessControl();

            AuthorizationRuleCollection acl1 = acl.GetAccessRules(true,
                true, typeof(SecurityIdentifier));
            return HasFileOrDirectoryAccess(right, acl1);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks the rights.
        /// </summary>
        /// <param name="right">The file system rights.</param>
        /// <param name="authRules">The authentication rules.</param>
        private bool HasFileOrDirectoryAccess(
          FileSystemRights right,
          AuthorizationRuleCollection authRules)
        {
            bool allow = false;
            bool inheritedAllow = false;
            bool inheritedDeny = false;

            for (int i = 0; i < authRules.Count; i++)
            {
                var rule = (FileSystemAccessRule)authRules[i];
                // A rule applies only when its SID is the user's own or names a group the user
                // belongs to.
                if (_currentUser.User.Equals(rule.IdentityReference)
                    || _currentPrincipal.IsInRole(
                      (SecurityIdentifier)rule.IdentityReference))
                {
                    if (rule.AccessControlType.Equals(AccessControlType.Deny))
                    {
                        // A rule counts only if it covers every bit of right: with right =
                        // Read|Write, a rule holding only Read gives (Read & (Read|Write)) ==
                        // Read, which is not equal to right, so the rule is skipped.
                        if ((rule.FileSystemRights & right) == right)
                        {
                            if (
                              rule.IsInherited)
                            {
                                inheritedDeny = true;
                            }
                            else
                            { // Non inherited "deny" takes overall precedence.
                                return false;
                            }
                        }
                    }
                    else if (rule.AccessControlType
                                  .Equals(AccessControlType.Allow))
                    {
                        if ((rule.FileSystemRights & right) == right)
                        {
                            if (rule.IsInherited)
                            {
                                inheritedAllow = true;
                            }
                            else
                            {
                                // An explicit allow does not return at once, so an explicit deny
                                // found later in the loop still returns false.
                                allow = true;
                            }
                        }
                    }
                }
            }

            if (allow)
            { // Non inherited "allow" takes precedence over inherited rules.
                return true;
            }
            // Without an explicit allow, access needs an inherited allow and no matching inherited
            // deny; if no rule matches, the result is false.
            return inheritedAllow && !inheritedDeny;
        }

        #endregion

    }
}
