using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Novell.Directory.Ldap;

namespace Ldap
{
    internal static partial class LdapConnectionHelper
    {
        /// <summary>
        /// Captures the first RDN value only when the DN starts with "CN="; a comma inside an
        /// escaped name ends the match early.
        /// </summary>
        [GeneratedRegex(@"^CN=([^,]*)")]
        public static partial Regex CommonNamesRegex();

        /// <summary>
        /// A null connection is ignored, so callers can clean up after a failed connect without a
        /// check.
        /// </summary>
        public static void CleanupLdapConnection(Novell.Directory.Ldap.LdapConnection? ldapConnection)
        {
            ldapConnection?.Disconnect();
        }

        /// <summary>
        /// The current instance connection is used to search a user's information in the LDAP directory. The technical user need to have enough privilege to query the LDAP directory for the specified information
        /// </summary>
        /// <param name="ldapConnection">The technical user used to query LDAP directory</param>
        /// <param name="domainName">domain name of the user, to query through the domain root</param>
        /// <param name="userName">username without the domain name</param>
        /// <returns>Distinguished name of the user if founded</returns>
        public static string GetUserDn(Novell.Directory.Ldap.LdapConnection? ldapConnection, string domainName, string userName) => GetDn(ldapConnection, domainName, userName, "user");

        /// <summary>
        /// The current instance connection is used to search a group's information in the LDAP directory. The technical user need to have enough privilege to query the LDAP directory for the specified information
        /// </summary>
        /// <param name="ldapConnection">The technical user used to query LDAP directory</param>
        /// <param name="domainName">domain name of the group, to query through the domain root</param>
        /// <param name="groupName">group name without the domain name</param>
        /// <returns>Distinguished name of the group if founded</returns>
        public static string GetGroupDn(Novell.Directory.Ldap.LdapConnection? ldapConnection, string domainName, string groupName) => GetDn(ldapConnection, domainName, groupName, "group");


        /// <summary>
        /// The current instance connection is used to search a user's information in the LDAP directory. The technical user need to have enough privilege to query the LDAP directory for the specified information
        /// </summary>
        /// <param name="ldapConnection">The technical user used to query LDAP directory</param>
        /// <param name="domainName">domain name of the user, to query through the domain root</param>
        /// <param name="userName">username without the domain name</param>
        /// <returns>All groups present in the memberOf attribute of the LDAP entry</returns>
        public static IEnumerable<string> GetMemberOf(Novell.Directory.Ldap.LdapConnection? ldapConnection, string domainName, string userName)
        {
            // Returns nothing when the connection is null. Both this search and its consumers run
            // lazily, only as the caller enumerates.
            ILdapSearchResults? searchResults = ldapConnection?.Search(
                LdapUtils.ToDistinguishedName(domainName), Novell.Directory.Ldap.LdapConnection.ScopeSub,
                    "(sAMAccountName=" + LdapUtils.EscapeLdapSearchFilter(userName) + ")",
                    new[] { "cn", "memberOf" }, false,
                new LdapSearchConstraints { BatchSize = 0 });

            // All matching entries are read, so a sAMAccountName found in several places yields
            // the groups of every match.
            while (searchResults?.HasMore() ?? false)
            {
                LdapEntry nextEntry;
                // An entry that fails to read, such as an unfollowed referral, is skipped instead
                // of ending the enumeration.
                try { nextEntry = searchResults.Next(); }
                catch (LdapException) { continue; }

                foreach (string memberMatch in GetMemberOfNames(nextEntry))
                {
                    yield return memberMatch;
                }
            }
        }

        /// <summary>
        /// Return a typical AD username  (i.e. John.Doe@XX.ABC.com) with a corresponding distinguished name (i.e. CN=John.Doe,OU=EPF,OU=Employees,OU=People,DC=XX,DC=abc,DC=com)
        /// </summary>
        /// <param name="distinguishedName">The object distinguished name</param>
        /// <returns>A string containing the object name with domain name if found. Empty string otherwise</returns>
        public static string GetExactName(string distinguishedName)
        {
            // "CN=John.Doe,OU=People,DC=XX,DC=abc,DC=com" gives "John.Doe@" plus the DN turned
            // into a dotted domain by LdapUtils.ToFQDNName.
            Match match = CommonNamesRegex().Match(distinguishedName);

            return match.Success && match.Groups.Count >= 2 ? match.Groups[1].Value + "@" + LdapUtils.ToFQDNName(distinguishedName) : string.Empty;
        }

        /// <summary>
        /// Based on the domain name and the username, provides the exact user name with its domain name
        /// </summary>
        /// <param name="ldapConnection">The technical user used to query LDAP directory</param>
        /// <param name="domainName">domain name of the user, to query through the domain root</param>
        /// <param name="userName">username without the domain name</param>
        /// <returns>The exact user name if found. Empty string otherwise</returns>
        public static string GetExactUserName(Novell.Directory.Ldap.LdapConnection? ldapConnection, string domainName, string userName)
        {
            // An empty DN from a failed lookup fails the regex, so the result is then an empty
            // string.
            string distinguishedName = GetUserDn(ldapConnection, domainName, userName);

            Match match = CommonNamesRegex().Match(distinguishedName);

            return match.Success && match.Groups.Count >= 2 ? match.Groups[1].Value + "@" + LdapUtils.ToFQDNName(distinguishedName) : string.Empty;
        }

        /// <summary>
        /// The current instance connection is used to search a user's information in the LDAP directory. The technical user need to have enough privilege to query the LDAP directory for the specified information
        /// </summary>
        /// <param name="ldapConnection">The technical user used to query LDAP directory</param>
        /// <param name="domainName">domain name of the user, to query through the domain root</param>
        /// <param name="userName">username without the domain name</param>
        /// <returns>(UserDN,FirstName,LastName,Groups)</returns>
        public static (string UserDN, string FirstName, string LastName, HashSet<string> groups)
          GetUserNamesAndGroups(Novell.Directory.Ldap.LdapConnection? ldapConnection, string domainName, string userName)
        {
            (string UserDN, string FirstName, string LastName, HashSet<string> groups) = GetUserNamesAndGroups(ldapConnection, false, domainName, userName);

            // The first search does not follow referrals; only an empty DN triggers the retry,
            // which then replaces all four values.
            if (string.IsNullOrWhiteSpace(UserDN)) //the user DN might not be readable from the domain level, we try a level higher
            {
                (UserDN, FirstName, LastName, groups) = GetUserNamesAndGroups(ldapConnection, true, domainName, userName);
            }

            return (UserDN, FirstName, LastName, groups);
        }

        /// <summary>
        /// Finds all the groups a Distinguished name identifies as User and separates roles (User,Emailing,...) and permissions (TemplateManagement,ExpensesManagement,...)
        /// </summary>
        /// <param name="ldapConnection">LDAP repository</param>
        /// <param name="userName">username@domain</param>
        /// <returns>An LdapRoleVerifiedProfile with the encountered roles and permissions</returns>
        public static LdapRoleVerifiedUserProfile GetUserRole(Novell.Directory.Ldap.LdapConnection? ldapConnection,
          string userName, IRolesAndPermissionsVerifier? verifier
          )
        {
            // Breadth-first walk through nested groups; the result holds only the roles and
            // permissions of the last identity checked, not a union.
            IEnumerable<string> roles = new List<string>();
            IEnumerable<string> permissions = new List<string>();
            Queue<string> memberOfQueue = new();
            HashSet<string> visitedGroupsAndUsers = new();

            memberOfQueue.Enqueue(userName);

            string exactUserName = GetExactUserName(ldapConnection, LdapUtils.DomainNameFragment(userName), LdapUtils.UserNameFragment(userName));
            string criteria = string.Empty;
            while (memberOfQueue.Count > 0)
            {
                string currentUser = memberOfQueue.Dequeue();
                // The visited set stops cycles and duplicates, since AD groups may be members of
                // each other.
                if (visitedGroupsAndUsers.Add(currentUser))
                {
                    (roles, permissions) = verifier?.GetUserRepoADRolesAndPermission(currentUser) ?? (new List<string>(), new List<string>());

                    // With no verifier the walk never stops early, so every reachable group is
                    // visited and the returned lists stay empty.
                    if (verifier?.IsVerificationStillNeeded(roles) ?? true)
                    {
                        foreach (string groupMemberOf in GetMemberOf(ldapConnection, LdapUtils.DomainNameFragment(currentUser), LdapUtils.UserNameFragment(currentUser)))
                        {
                            memberOfQueue.Enqueue(groupMemberOf);
                        }
                    }
                    else
                    {
                        // We found the user role he was looking for. Beyond this criteria he is sure to obtain more roles than the ones already obtained
                        // But it is assumed by design this is a hard request to obtain (such as validating you can execute administration tasks)
                        criteria = currentUser;
                        // The break leaves criteria as the identity whose roles satisfied the
                        // verifier; if the queue simply empties, criteria stays empty.
                        break;
                    }
                }
            }

            // UserGroups is always empty in this path, and the given name and surname are never
            // looked up.
            Dictionary<string, string> userGroups = new();

            return new LdapRoleVerifiedUserProfile
            {
                ExactUserName = exactUserName,
                GivenName = string.Empty,
                Surname = string.Empty,
                Roles = roles.ToList(),
                Permissions = permissions.ToList(),
                UserGroups = userGroups,
                Criteria = criteria
            };
        }

        /// <summary>
        /// Unlike GetUserRole, roles and permissions are the union of all matches, and only direct
        /// memberOf groups are checked.
        /// </summary>
        public static LdapRoleVerifiedUserProfile GetUserRoleWithoutNestedGroups(Novell.Directory.Ldap.LdapConnection? ldapConnection,
         string userName, IRolesAndPermissionsVerifier? verifier
         )
        {
            (string UserDN, string FirstName, string LastName, HashSet<string> groups) = GetUserNamesAndGroups(ldapConnection, LdapUtils.DomainNameFragment(userName), LdapUtils.UserNameFragment(userName));
            // ExactUserName is empty when no DN was found, even though criteria still holds the
            // requested name.
            string exactDN = GetExactName(UserDN);
            string criteria = userName; //user name by default

            HashSet<string> roles = new();
            HashSet<string> permissions = new();

            Dictionary<string, string> userGroups = new();

            // A direct mapping on the user name wins: groups are consulted only when it returns no
            // roles.
            var (userRoles, userPermissions) = verifier?.GetUserRepoADRolesAndPermission(userName) ?? (new List<string>(), new List<string>());
            roles.UnionWith(userRoles);
            permissions.UnionWith(userPermissions);

            if (userRoles is null || !userRoles.Any()) //if we could not find the roles by the user name we search by the user's groups
            {
                // Groups come from a HashSet, so their order is not guaranteed, and criteria ends
                // up as whichever matching group comes last.
                foreach (string group in groups)
                {
                    var (groupRoles, groupPermissions) = verifier?.GetUserRepoADRolesAndPermission(group) ?? (new List<string>(), new List<string>());
                    roles.UnionWith(groupRoles);
                    permissions.UnionWith(groupPermissions);

                    // A group whose roles are empty adds its permissions to the union but gets no
                    // entry in UserGroups.
                    if (groupRoles.Any())
                    {
                        userGroups[group] = groupRoles.Last(); //note that is last one assumes the role list is ordered by hierarchical priority
                        criteria = group;
                    }
                }
            }

            return new LdapRoleVerifiedUserProfile
            {
                ExactUserName = exactDN,
                GivenName = FirstName,
                Surname = LastName,
                Roles = roles.ToList(),
                Permissions = permissions.ToList(),
                UserGroups = userGroups,
                Criteria = criteria
            };
        }

        static string GetDn(Novell.Directory.Ldap.LdapConnection? ldapConnection, string domainName, string accountName, string objectClass)
        {
            // The filter value is escaped so that "*", "(" or ")" in the account name cannot
            // change the search. Referrals are followed here, unlike the first search in
            // GetUserNamesAndGroups.
            ILdapSearchResults? searchResults = ldapConnection?.Search(LdapUtils.ToDistinguishedName(domainName), Novell.Directory.Ldap.LdapConnection.ScopeSub,
                  $"(&(objectClass={objectClass})(sAMAccountName={LdapUtils.EscapeLdapSearchFilter(accountName)}))",
                  new[] { "cn" }, false,
                  new LdapSearchConstraints { BatchSize = 0, ReferralFollowing = true, TimeLimit = 10000, ServerTimeLimit = 15000 });

            while (searchResults?.HasMore() ?? false)
            {
                LdapEntry nextEntry;
                try { nextEntry = searchResults.Next(); }
                catch (LdapException exception)
                {
                    continue;
                }
                // Only the first readable entry is used; further matches are not read.
                return nextEntry.Dn;
            }

            return string.Empty;
        }

        private static (string UserDN, string FirstName, string LastName, HashSet<string> groups)
          GetUserNamesAndGroups(Novell.Directory.Ldap.LdapConnection? ldapConnection, bool referralFollowing, string domainName, string userName)
        {
            // Only memberOf, givenName and sn are requested; the DN still comes with every entry.
            ILdapSearchResults? searchResults = ldapConnection?.Search(LdapUtils.ToDistinguishedName(domainName), Novell.Directory.Ldap.LdapConnection.ScopeSub,
            "(sAMAccountName=" + LdapUtils.EscapeLdapSearchFilter(userName) + ")",
                new[] { "memberOf", "givenName", "sn" }, false,
            new LdapSearchConstraints { BatchSize = 0, ReferralFollowing = referralFollowing });

            string userDN = string.Empty;
            string firstName = string.Empty;
            string lastName = string.Empty;
            HashSet<string> groups = new();

            while (searchResults?.HasMore() ?? false)
            {
                LdapEntry nextEntry;
                try { nextEntry = searchResults.Next(); }
                catch (LdapException exception)
                {
                    continue;
                }

                // With several matches, the DN and names of the last readable entry win, while
                // groups collect from every match.
                userDN = nextEntry.Dn;

                try
                {
                    var attributeSet = nextEntry.GetAttributeSet();

                    foreach (LdapAttribute attribute in attributeSet)
                    {
                        if (attribute != null)
                        {
                            if (attribute.Name == "memberOf")
                            {
                                foreach (string memberOf in attribute.StringValueArray)
                                {
                                    string memberOfName = GetExactName(memberOf);

                                    // memberOf values that do not start with CN= are dropped.
                                    if (!string.IsNullOrEmpty(memberOfName))
                                    {
                                        groups.Add(memberOfName);
                                    }
                                }
                            }
                            else if (attribute.Name == "givenName")
                            {
                                firstName = attribute.StringValue;
                            }
                            else if (attribute.Name == "sn")
                            {
                                lastName = attribute.StringValue;
                            }
                        }
                    }
                }
                catch { }
            }

            return (userDN, firstName, lastName, groups);
        }

        internal static IEnumerable<string> GetMemberOfNames(LdapEntry entry)
        {
            LdapAttribute? memberAttribute = null;
            // A missing or unreadable memberOf attribute just gives an empty result.
            try { memberAttribute = entry.GetAttribute("memberOf"); }
            catch { }

            if (memberAttribute == null)
            {
                yield break;
            }

            var memberAttributeValues = memberAttribute.StringValueArray;

            for (int memberIndex = 0; memberIndex < memberAttributeValues.Length; ++memberIndex)
            {
                string memberValue = memberAttributeValues[memberIndex];
                string strippedMemberValue = GetUpnFromDistinguishedName(memberValue);

                if (!string.IsNullOrEmpty(strippedMemberValue))
                {
                    yield return strippedMemberValue;
                }
            }
        }

        /// <summary>
        /// Same conversion as GetExactName: a DN becomes "cn@fqdn", or an empty string when it has
        /// no leading CN.
        /// </summary>
        internal static string GetUpnFromDistinguishedName(string value)
        {
            Match match = CommonNamesRegex().Match(value);

            return match.Success && match.Groups.Count >= 2 ? match.Groups[1].Value + "@" + LdapUtils.ToFQDNName(value) : string.Empty;
        }
    }
}
