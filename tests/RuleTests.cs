/*
 * Checks the model rules without the window, except for the cache test, which opens and closes it
 * to write the cache. Ui serves only for a temporary folder of fixture cards and for reading files
 * back. Merge statuses come from comparing two cards loaded through a FileSourceFactory, and the
 * other tests cover a source's naming, a card's round trip through its file and the cache's
 * freshness rule.
 */
using System;
using System.Drawing;
using System.IO;
using AddressBook.Models;
using Xunit;

namespace AddressBook.Tests
{
    /// <summary>
    /// The rules beneath the jobs: merge statuses, file names, the vCard format and the cache.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void MergeGivesEachFieldItsStatusAndTheResultKeepsTheChosenSide()
        {
            using (Ui ui = new Ui("John Smith|TEL;type=WORK:555-1234|NOTE:left|URL:x.org"))
            {
                File.WriteAllText(Path.Combine(ui.Folder, "copy.vcf"), "BEGIN:VCARD\nN:Smith;John;;;\nNOTE:right\n" +
                    "URL:x.org\nEMAIL;type=HOME;type=INTERNET:j@x.org\nEND:VCARD\n");
                // The left side is John Smith.vcf and the right side is copy.vcf, which shares
                // URL, disagrees on NOTE and adds an email.
                FileSourceFactory factory = new FileSourceFactory(ui.Folder);
                Merge merge = new Merge(new VCard(factory.GetSource("John Smith.vcf")));
                merge.MergeTo(new VCard(factory.GetSource("copy.vcf")));

                // URL is equal on both sides (SAME), the work phone is only left (LEFT), the email
                // only right (RIGHT) and the notes differ (CONFLICT); the home address is on
                // neither side, so it is not among the fields.
                Assert.Equal(MergeStatus.SAME, merge.Status(VCard.URL));
                Assert.Equal(MergeStatus.LEFT, merge.Status(VCard.WORK_NUMBER));
                Assert.Equal(MergeStatus.RIGHT, merge.Status(VCard.HOME_EMAIL));
                Assert.Equal(MergeStatus.CONFLICT, merge.Status(VCard.NOTE));
                Assert.DoesNotContain(VCard.HOME_ADDRESS, merge.Fields);

                merge.Choose(VCard.NOTE, MergeStatus.RIGHT);
                // The result goes to a new file, "John Smith 2.vcf", because the name is taken,
                // and the left card's file keeps its own note.
                VCard result = merge.Result;
                Assert.Equal("John Smith 2.vcf", result.Path);
                string text = ui.Text(result.Path);
                Assert.Contains("NOTE:right", text);
                Assert.Contains("TEL;type=WORK:555-1234", text);
                Assert.Contains("EMAIL;type=HOME;type=INTERNET:j@x.org", text);
                Assert.Contains("NOTE:left", ui.Text("John Smith.vcf"));
            }
        }

        [Fact]
        public void ASourceReadsEmptyUntilWrittenAndARenameNeverOverwritesAnotherFile()
        {
            using (Ui ui = new Ui("Ann Lee", "Bob Ray"))
            {
                FileSourceFactory factory = new FileSourceFactory(ui.Folder);
                // A new source reads as empty and has no file until written, so the folder still
                // holds two cards.
                ISource fresh = factory.GetNewSource();
                Assert.False(fresh.Exists);
                Assert.Equal("", fresh.Contents);
                Assert.Equal(2, ui.Files().Length);

                ISource ann = factory.GetSource("Ann Lee.vcf");
                string annText = ann.Contents;
                // Renaming onto a taken name adds " 2", moves the contents and leaves Bob Ray.vcf
                // untouched.
                ann.Name = "Bob Ray.vcf";
                Assert.Equal("Bob Ray 2.vcf", ann.Name);
                Assert.Equal(new[] { "Bob Ray 2.vcf", "Bob Ray.vcf" }, ui.Files());
                Assert.Equal(annText, ui.Text("Bob Ray 2.vcf"));

                // No Open ran, so the cache subfolder is made by this write.
                factory.GetSource("cache/entries.txt").Contents = "x";
                Assert.Equal("x", File.ReadAllText(Path.Combine(ui.Folder, "cache", "entries.txt")));
            }
        }

        [Fact]
        public void ACardKeepsEscapedTextAddressBirthdayTagsAndPhotoThroughItsFile()
        {
            using (Ui ui = new Ui())
            {
                FileSourceFactory factory = new FileSourceFactory(ui.Folder);
                VCard card = new VCard(factory.GetNewSource());
                card.FirstName = "Ann";
                card.LastName = "Lee";
                // A semicolon, a backslash and a newline, all of which must survive escaping in
                // the vCard text.
                card.Note = "one; two\\three\nfour";
                card.SetValue(VCard.HOME_ADDRESS, new Address("1 Main St", "Boston", "MA", "02101", "USA"));
                card.SetValue(VCard.BIRTHDAY, BirthDate.Parse("1980-05-12"));
                // "Work, Friends" reads back as "Friends,Work": sorted and without the space.
                card.Tags = StringList.Parse("Work, Friends");
                card.Save();
                // The photo is set after Save yet is read back from the file at its full 300 by
                // 200 size.
                card.Photo = new Bitmap(300, 200);
                Assert.Equal(new Size(300, 200), card.Photo.Size);

                VCard read = new VCard(factory.GetSource("Ann Lee.vcf"));
                read.Load();
                Assert.Equal("Ann Lee", read.FormattedName);
                Assert.Equal("one; two\\three\nfour", read.Note);
                Assert.Equal("Boston", ((Address)read.GetValue(VCard.HOME_ADDRESS)).City);
                Assert.Equal(BirthDate.Parse("1980-05-12"), read.GetValue(VCard.BIRTHDAY));
                Assert.Equal("Friends,Work", read.Tags.ToString());
                Assert.Equal(new Size(300, 200), read.Photo.Size);
            }
        }

        [Fact]
        public void TheCacheServesItsEntriesUntilTheCardFileIsNewer()
        {
            using (Ui ui = new Ui("John Smith|CATEGORY:Work", "Jane Doe|CATEGORY:Work").Open())
            {
                // Disposing the form writes the cache of both cards.
                ui.Form.Dispose();
                string cache = Path.Combine(ui.Folder, "cache", "cachedEntries.txt");
                DateTime cached = File.GetLastWriteTime(cache);
                // John's file is changed but dated a minute before the cache, so his cached entry
                // wins: the name stays John Smith and no Home tag appears.
                Rewrite(Path.Combine(ui.Folder, "John Smith.vcf"), "Smith", "Smythe", cached.AddMinutes(-1));
                Rewrite(Path.Combine(ui.Folder, "John Smith.vcf"), "Work", "Home", cached.AddMinutes(-1));
                // Jane's file is dated a minute after the cache, so it is read again as Jane Dough
                // with Family, while Work stays from John's cached entry.
                Rewrite(Path.Combine(ui.Folder, "Jane Doe.vcf"), "Doe", "Dough", cached.AddMinutes(1));
                Rewrite(Path.Combine(ui.Folder, "Jane Doe.vcf"), "Work", "Family", cached.AddMinutes(1));

                ui.Open();
                Assert.Equal(new[] { "Jane Dough", "John Smith" }, Ui.Items(ui.Names));
                Assert.Equal(new[] { "All", "Family", "Work" }, Ui.Items(ui.Tags));
            }
        }

        /// <summary>
        /// Sets the write time after writing, since writing stamps the file with the current time.
        /// </summary>
        static void Rewrite(string path, string from, string to, DateTime written)
        {
            File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
            File.SetLastWriteTime(path, written);
        }
    }
}
