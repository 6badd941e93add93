/*
 * Checks the split by Outlook account, the split of selected folders, and opening a
 * password-protected source. The account split writes one file per account name found on the
 * items, plus one for items without an account, each named after the source and the account.
 * SelectedFolders builds a shared source with nested folders and one ignored folder. The two
 * folder tests compare one file per folder with one file per top-level folder. The password test
 * stores the password encrypted in PstInfo, then repeats the split with a wrong password and
 * expects it to fail.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using JaldaRel.Data.Classes;
using JaldaRel.Data.Enums;
using JaldaRel.Splitter;
using Xunit;
using static PstSplitter.Tests.Pst;

namespace PstSplitter.Tests
{
    public class SplitFoldersAndAccountsTests
    {
        /// <summary>
        /// unchecked lets a tag with the top bit set be stored in an int, and Prop writes it back
        /// as the same eight hex digits.
        /// </summary>
        private const int InternetAccountName = unchecked((int)0x800D001F);

        [Fact]
        public void OneFileForEachAccountAndOneForItemsWithout()
        {
            var folder = NewFolder();
            var source = Write(folder, "mail", Folder("Inbox", 6,
                Item("work", Prop(InternetAccountName, "work")),
                Item("home", Prop(InternetAccountName, "home")),
                Item("none")));
            var settings = new GeneralSettings();
            settings.SplitOutlookAccount.PstFiles.Add(new PstInfo { Path = source });
            settings.SplitOutlookAccount.DestinationFolder = folder;

            var splitter = Split(SplitTypes.OutlookAccount, settings);

            // Two account names plus one item without an account make three files.
            Assert.Equal(3, splitter.NewFilesCount);
            Assert.Equal(new[] { "work" }, Subjects(Path.Combine(folder, "mail_work.pst"), "Inbox"));
            Assert.Equal(new[] { "home" }, Subjects(Path.Combine(folder, "mail_home.pst"), "Inbox"));
            // Items without the account property go to the file ending in no_account.
            Assert.Equal(new[] { "none" }, Subjects(Path.Combine(folder, "mail_no_account.pst"), "Inbox"));
        }

        private static GeneralSettings SelectedFolders(string folder, SplitSelectedFoldersSplitTypes splitType, out string source)
        {
            source = Write(folder, "mail",
                Folder("Inbox", 6, Item("inbox"),
                    Folder("A", 0, Item("a"),
                        Folder("B", 0, Item("b")))),
                Folder("Sent", 5, Item("sent")),
                Folder("Ignored", 0, Item("ignored")));
            var settings = new GeneralSettings();
            settings.SplitSelectedFolders.PstFiles.Add(new PstInfo { Path = source });
            // Paths in IgnoredFolders start with the store name, here mail, the name Write gives
            // the pst element.
            settings.SplitSelectedFolders.IgnoredFolders[source] = new List<string> { @"\\mail\Ignored" };
            settings.SplitSelectedFolders.DestinationFolder = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;
            settings.SplitSelectedFolders.SplitType = splitType;
            return settings;
        }

        [Fact]
        public void SplitByFoldersGivesAFileForEachFolder()
        {
            string source;
            var settings = SelectedFolders(NewFolder(), SplitSelectedFoldersSplitTypes.SplitByFolders, out source);

            var splitter = Split(SplitTypes.SelectedFolders, settings);

            var destination = settings.SplitSelectedFolders.DestinationFolder;
            // The count matches the four folders left once the ignored one is set aside.
            Assert.Equal(4, splitter.NewFilesCount);
            // Each output keeps the folder's full path inside it, so A is read under Inbox.
            Assert.Equal(new[] { "a" }, Subjects(Path.Combine(destination, "mail_mail_Inbox_A.pst"), "Inbox", "A"));
            Assert.Equal(new[] { "b" }, Subjects(Path.Combine(destination, "mail_mail_Inbox_A_B.pst"), "Inbox", "A", "B"));
            Assert.Equal(new[] { "ignored" }, Subjects(source, "Ignored"));
        }

        [Fact]
        public void KeepFolderStructureGivesAFileForEachTopFolderAndGoesNoDeeper()
        {
            string source;
            var settings = SelectedFolders(NewFolder(), SplitSelectedFoldersSplitTypes.KeepFolderStructure, out source);

            var splitter = Split(SplitTypes.SelectedFolders, settings);

            var destination = settings.SplitSelectedFolders.DestinationFolder;
            // Only the two top-level folders that are not ignored produce files: the first is
            // mail.pst and the next is mail0.pst.
            Assert.Equal(2, splitter.NewFilesCount);
            Assert.Equal(new[] { "inbox" }, Subjects(Path.Combine(destination, "mail.pst"), "Inbox"));
            Assert.Equal(new[] { "sent" }, Subjects(Path.Combine(destination, "mail0.pst"), "Sent"));
            // A stays in the source, so keeping the structure moves only a top folder's own items
            // and not those of its subfolders.
            Assert.Equal(new[] { "a" }, Subjects(source, "Inbox", "A"));
            Assert.Equal(new[] { "ignored" }, Subjects(source, "Ignored"));
        }

        [Fact]
        public void PasswordProtectedSourceOpensWithItsPassword()
        {
            var folder = NewFolder();
            var source = Write(folder, "mail", Folder("Inbox", 6, Item("a", Prop(InternetAccountName, "work"))));
            var pst = XDocument.Load(source);
            // Gives the written source a password that the split has to supply to read it.
            pst.Root.SetAttributeValue("password", "secret");
            pst.Save(source);
            var settings = new GeneralSettings();
            var right = new PstInfo { Path = source, EncryptedPassword = PasswordEncryption.Encrypt("secret", "ENCRYPTION_PASSWORD_PLACEHOLDER") };
            var encrypted = right.EncryptedPassword;
            settings.SplitOutlookAccount.PstFiles.Add(right);
            settings.SplitOutlookAccount.DestinationFolder = folder;

            var splitter = Split(SplitTypes.OutlookAccount, settings);

            Assert.Equal(1, splitter.NewFilesCount);
            Assert.Equal(new[] { "a" }, Subjects(Path.Combine(folder, "mail_work.pst"), "Inbox"));
            Assert.Equal("secret", right.DecryptedPassword);
            // After the split, the stored encrypted form has changed while it still decrypts to
            // the same password.
            Assert.NotEqual(encrypted, right.EncryptedPassword);

            settings.SplitOutlookAccount.PstFiles[0] = new PstInfo { Path = source, EncryptedPassword = PasswordEncryption.Encrypt("wrong", "ENCRYPTION_PASSWORD_PLACEHOLDER") };
            splitter = Split(SplitTypes.OutlookAccount, settings);

            Assert.Equal(1, splitter.FailedFilesCount);
            // A wrong password counts as one failed file and is reported through the profile
            // warning.
            Assert.Equal(new[] { "Cannot add services to source profile. To continue, delete profile and restart application." }, splitter.WarningList);
        }
    }
}
