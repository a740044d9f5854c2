/*
 * Checks whether the current Windows user may write to a directory, and returns a message
 * explaining a negative answer. HasRight first reads the directory's access rules and maps
 * unauthorized access, a missing directory and other exceptions to messages. Only then does it
 * scan the rules for a write grant. The message is empty when the result is true.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace BrivaTia
{
    public static class RightsManager
    {
        /// <summary>
        /// FileSystemRights.Write combines several bits, and the mask test requires a rule to carry
        /// all of them.
        /// </summary>
        private const UInt32 WriteFolder = (UInt32)FileSystemRights.Write;

        /// <summary>
        /// Extension form for file or directory info objects that checks their full path.
        /// </summary>
        public static bool HasRight(this FileSystemInfo path, out string information)
        {
            return HasRight(path.FullName, out information);
        }

        public static bool HasRight(string path, out string information)
        {
            AuthorizationRuleCollection rules = null;
            if (!AccessMayBeRead(path, out rules, out information))
            {
                return false;
            }
            return HasWriteRight(path, out information, rules);
        }

        private static bool HasWriteRight(string path, out string information, AuthorizationRuleCollection rules)
        {
            information = string.Empty;
            var identity = WindowsIdentity.GetCurrent();
            foreach (FileSystemAccessRule rule in rules)
            {
                // Only rules whose identity is the user or among the user's groups are checked; the first
                // matching Allow rule wins.
                if (identity.Groups.Contains(rule.IdentityReference) || rule.IdentityReference.Equals(identity.User))
                    if ((WriteFolder & (UInt32)rule.FileSystemRights) == WriteFolder && rule.AccessControlType == AccessControlType.Allow)
                    {
                        return true;
                    }
            }
            // Reached when no rule for the user or the user's groups allows every write bit.
            information = $"It looks like you do not have write access to the folder {path}.";
            return false;
        }

        private static bool AccessMayBeRead(string path, out AuthorizationRuleCollection rules, out string information)
        {
            information = string.Empty;
            rules = null;
            try
            {
                // Includes explicit and inherited rules, with identities as SecurityIdentifier so
                // they compare with the SIDs in the identity's User and Groups.
                rules = Directory.GetAccessControl(path).GetAccessRules(true, true, typeof(SecurityIdentifier));
                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                information = $"It looks like you do not have access to the folder {path}.\r\nThe system message was: '{ex.Message}'";
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                information = $"The directory {path} does not exist.";
                return false;
            }
            catch (Exception ex)
            {
                information = ex.Message;
                return false;
            }
        }
    }
}
