/*
 * Tests JIO's delete helpers on throwaway folders under the temp path: pattern search must remove
 * matching files at every depth, read-only ones included, and keep the rest, and the folder delete
 * must get past read-only files and folders.
 */
using System.IO;
using Xunit;

namespace LorlaDor.Tests
{
    public class JIOTests
    {
        [Fact]
        public void UninstallPatternsDeleteSavedVariablesInNestedFoldersOnly()
        {
            var wtf = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "WTF");
            var account = Path.Combine(wtf, "Account", "THRALL", "SavedVariables");
            var character = Path.Combine(wtf, "Account", "THRALL", "Realm", "Hero", "SavedVariables");
            Directory.CreateDirectory(account);
            Directory.CreateDirectory(character);
            // Each name goes into both an account-level and a character-level folder, so depth is
            // checked along with matching.
            foreach (var name in new[] { "DugisGuideViewerZ.lua", "DugisGuideViewerZ.lua.bak", "Other.lua" })
            {
                File.WriteAllText(Path.Combine(account, name), "x");
                File.WriteAllText(Path.Combine(character, name), "x");
            }
            File.SetAttributes(Path.Combine(character, "DugisGuideViewerZ.lua"), FileAttributes.ReadOnly);

            // Patterns are regular expressions, hence the escaped dots.
            JIO.SearchAndDeleteFiles(wtf, "DugisGuideViewerZ\\.lua");
            JIO.SearchAndDeleteFiles(wtf, "DugisGuideViewerZ\\.lua\\.bak");

            Assert.Equal(new[] { Path.Combine(account, "Other.lua") }, Directory.GetFiles(account));
            Assert.Equal(new[] { Path.Combine(character, "Other.lua") }, Directory.GetFiles(character));
            Directory.Delete(Path.GetDirectoryName(wtf), true);
        }

        [Fact]
        public void DeleteFolderWithContentRemovesReadOnlyFiles()
        {
            var addon = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "DugisGuideViewerZ");
            Directory.CreateDirectory(Path.Combine(addon, "Guides"));
            File.WriteAllText(Path.Combine(addon, "Guides", "Leveling.lua"), "x");
            File.SetAttributes(Path.Combine(addon, "Guides", "Leveling.lua"), FileAttributes.ReadOnly);
            // The folder itself is made read-only too, not just the file in it.
            new DirectoryInfo(Path.Combine(addon, "Guides")).Attributes = FileAttributes.ReadOnly;

            JIO.DeleteFolderWithContent(addon);

            Assert.False(Directory.Exists(addon));
            // Removes the random parent folder that held the addon folder.
            Directory.Delete(Path.GetDirectoryName(addon), true);
        }
    }
}
