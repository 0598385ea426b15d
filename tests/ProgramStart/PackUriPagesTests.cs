using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api.Import.ImportManagement;
using Xunit;

namespace Tests.ProgramStart
{
    public class PackUriPagesTests
    {
        /// <summary>A page named by pack URI in a string or an attribute: its assembly and its path.</summary>
        private static readonly Regex PackUri = new Regex(
            "\"(?:pack://application:,,,)?/([A-Za-z0-9_.]+);component/([^\"]+\\.xaml)\"", RegexOptions.IgnoreCase);

        /// <summary>
        /// Every page that the code loads by pack URI is a compiled page of that assembly in the
        /// program's folder, as WPF looks for it: the lower-cased path with .baml, in the
        /// assembly's .g.resources. MyDVD's pages (008) are left out: its program is not built
        /// into this folder.
        /// </summary>
        [Fact]
        public void EveryPageTheCodeLoadsIsCompiledIntoItsAssembly()
        {
            string folder = ProgramFolder();
            DirectoryInfo root = new DirectoryInfo(folder).Parent.Parent.Parent;

            Dictionary<string, HashSet<string>> pages = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            List<string> missing = new List<string>();
            int count = 0;
            foreach (string file in Directory.GetFiles(root.FullName, "*.*", SearchOption.AllDirectories))
            {
                string relative = file.Substring(root.FullName.Length + 1).Replace('\\', '/');
                if ((!relative.EndsWith(".cs") && !relative.EndsWith(".xaml")) || relative.StartsWith("tests/")
                    || relative.StartsWith("008_") || relative.Contains("/bin/") || relative.Contains("/obj/"))
                {
                    continue;
                }
                foreach (string line in File.ReadAllLines(file))
                {
                    if (line.TrimStart().StartsWith("//"))
                    {
                        continue;
                    }
                    foreach (Match match in PackUri.Matches(line))
                    {
                        string assembly = match.Groups[1].Value;
                        if (!pages.ContainsKey(assembly))
                        {
                            pages[assembly] = CompiledPages(folder, assembly);
                        }
                        string page = Uri.UnescapeDataString(match.Groups[2].Value).ToLowerInvariant();
                        page = page.Substring(0, page.Length - ".xaml".Length) + ".baml";
                        count++;
                        if (!pages[assembly].Contains(page))
                        {
                            missing.Add(assembly + ";component/" + match.Groups[2].Value + " (" + relative + ")");
                        }
                    }
                }
            }
            Assert.True(count > 0);
            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>
        /// The import enums' dictionary, where 066's rules find it from the enum's own attribute
        /// (a null assembly: the enum's), is a compiled page of that assembly in the program's folder.
        /// </summary>
        [Fact]
        public void ImportEnumsDictionaryIsWhereTheLookupFindsIt()
        {
            string uri = LocalizationHelper.GetLocalizationDictionaryUri(typeof(FilePrefixType)).OriginalString;
            Assert.Equal("Braveren.RenroTia.Api;component/Import/LocalizableStrings.xaml", uri);
            Assert.Contains("import/localizablestrings.baml", CompiledPages(ProgramFolder(), "Braveren.RenroTia.Api"));
        }

        /// <summary>043's output folder, from the tests' own (tests/bin/Debug).</summary>
        private static string ProgramFolder()
        {
            string tests = Path.GetDirectoryName(typeof(PackUriPagesTests).Assembly.Location);
            return Path.GetFullPath(Path.Combine(tests, "..", "..", "..", "043_RenroTia", "bin", "Debug"));
        }

        /// <summary>
        /// The page entries of the assembly's .g.resources, read without loading the assembly's
        /// code; none when the folder has no such assembly.
        /// </summary>
        private static HashSet<string> CompiledPages(string folder, string assembly)
        {
            HashSet<string> pages = new HashSet<string>();
            foreach (string file in Directory.GetFiles(folder))
            {
                string name = Path.GetFileName(file);
                if (!name.Equals(assembly + ".dll", StringComparison.OrdinalIgnoreCase)
                    && !name.Equals(assembly + ".exe", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                Assembly loaded = Assembly.ReflectionOnlyLoad(File.ReadAllBytes(file));
                foreach (string resource in loaded.GetManifestResourceNames())
                {
                    if (!resource.EndsWith(".g.resources"))
                    {
                        continue;
                    }
                    using (ResourceReader reader = new ResourceReader(loaded.GetManifestResourceStream(resource)))
                    {
                        foreach (DictionaryEntry entry in reader)
                        {
                            pages.Add((string)entry.Key);
                        }
                    }
                }
            }
            return pages;
        }
    }
}
