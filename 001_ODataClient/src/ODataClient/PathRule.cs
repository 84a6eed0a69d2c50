/*
 * Holds one path rule (domain, relative path, base path and pattern), joins the base and relative
 * paths into a full path, and tests a value against the rule through three StringSlicer.Q checks.
 */
using System;

namespace ODataClient
{
    internal sealed class PathRule
    {
        public string RelativePath;
        public string Domain;
        public string BasePath;
        public string Pattern;

        public PathRule()
        {
            RelativePath = "";
            Domain = "";
            BasePath = "";
            Pattern = "";
        }

        /// <summary>
        /// The single path serves as both the relative path and the pattern, so either check in
        /// Matches can succeed on it.
        /// </summary>
        public PathRule(string path)
        {
            RelativePath = path;
            Domain = "";
            BasePath = "";
            Pattern = path;
        }

        public PathRule(string domain, string relativePath, string basePath, string pattern)
        {
            RelativePath = relativePath;
            Domain = domain;
            BasePath = basePath;
            Pattern = pattern;
        }

        public string GetFullPath()
        {
            // A slash is added only when a non-empty base lacks a trailing one. For example, base
            // "/api" with "users" gives "/api/users", and an empty base returns the relative path
            // unchanged.
            string path = RelativePath;
            if (BasePath.Length > 0 && !BasePath.EndsWith("/"))
            {
                path = "/" + path;
            }

            return BasePath + path;
        }

        public bool Matches(string value)
        {
            // The checks run left to right and stop at the first success. The third check passes
            // the value first and the full path second, the reverse of the argument order in the
            // other two.
            return StringSlicer.Q(Pattern, value) || StringSlicer.Q(RelativePath, value) || StringSlicer.Q(value, GetFullPath());
        }
    }
}
