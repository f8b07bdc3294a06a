/*
 * Finds the command line registered for the default web browser in the Windows registry and starts
 * it with a URL. GetDefaultBrowserPath returns that raw command line, and CreateBrowserStartInfo
 * splits it into an executable path and arguments and inserts the URL. OpenInDefaultBrowser
 * returns null instead of starting anything when the resolved executable does not exist on disk.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using TWL4qSa9t8FWMgik5O;

namespace TalbeRia.Shared.Utils {
    public static class OSUtils {
        public static Process OpenInDefaultBrowser(string url) {
            ProcessStartInfo startInfo = CreateBrowserStartInfo(GetDefaultBrowserPath(), url);
            if (!File.Exists(startInfo.FileName)) {
                return null;
            }

            return Process.Start(startInfo);
        }

        public static string GetDefaultBrowserPath() {
            string          urlAssociation = null;
            var             os             = Environment.OSVersion;
            RegistryKey key;
            // On Windows NT 6 or later, the current user's choice is read first and a machine-wide
            // key is the fallback. Older systems read only a key under ClassesRoot.
            if (os.Platform == PlatformID.Win32NT && os.Version.Major >= 6) {
                key = Registry.CurrentUser.OpenSubKey(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1566), false);
                if (key != null) {
                    // The user-choice value names a ProgID, and the default value of a subkey
                    // under that ProgID holds the command line. If the ProgID key or its subkey is
                    // missing, urlAssociation stays null, which triggers the fallback below.
                    string userChoiceProgId = key.GetValue(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1724)).ToString();
                    urlAssociation = Registry.ClassesRoot.OpenSubKey(userChoiceProgId)?.OpenSubKey(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1740))?.GetValue("").ToString();
                }

                if (urlAssociation == null) {
                    key            = Registry.LocalMachine.OpenSubKey(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1780), false);
                    urlAssociation = key.GetValue("").ToString();
                }
            } else {
                key            = Registry.ClassesRoot.OpenSubKey(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1870), false);
                urlAssociation = key.GetValue("").ToString();
            }

            return urlAssociation;
        }

        private static ProcessStartInfo CreateBrowserStartInfo(string userChoice, string url) {
            string browserPath;
            bool   hasPlaceholder = false;
            // When the command line has a placeholder, the URL replaces it, and hasPlaceholder
            // stops the URL from being appended again later. If a second token is also present,
            // that token is the one replaced.
            if (userChoice.Contains(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1920))) {
                if (userChoice.Contains(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1928))) {
                    userChoice = userChoice.Replace(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1928), url);
                } else {
                    userChoice = userChoice.Replace(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1920), url);
                }

                hasPlaceholder = true;
            }

            int firstSpaceOccurIndex;
            // A quoted executable path ends at its closing quote. Otherwise the path ends at the
            // first separator, and with no separator the whole string is the path. For example,
            // "\"C:\\b.exe\" -x" gives the path "\"C:\\b.exe\"" (10 characters), and the rest, "
            // -x", is trimmed to the arguments "-x".
            if (userChoice[0] == '\"') {
                browserPath = userChoice.Substring(0, userChoice.IndexOf('\"', 1) + 1).Trim();
            } else if ((firstSpaceOccurIndex = userChoice.IndexOf(EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1554), StringComparison.Ordinal)) > -1) {
                browserPath = userChoice.Substring(0, firstSpaceOccurIndex).Trim();
            } else {
                browserPath = userChoice;
            }

            string arguments = userChoice.Substring(browserPath.Length).TrimStart();
            // Without a placeholder, the URL is appended after any existing arguments, using the
            // same separator that marked the end of the path.
            if (!hasPlaceholder) {
                if (arguments.Length > 0) {
                    arguments += EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1554);
                }

                arguments += url;
            }

            // Quotes are stripped only after the arguments are split off, because that split
            // depends on the quoted length.
            browserPath = browserPath.Trim('\"');
            return new ProcessStartInfo(browserPath, arguments);
        }
    }
}
