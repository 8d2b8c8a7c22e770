/*
 * Checks the RMA packer end to end. Each test builds a temporary Brick folder of uniform grey JPEG
 * maps and runs Class_Code on it. It then reads Brick_RMA.jpg and expects roughness in red, the
 * _Displacement map in green and AO in blue. The other cases cover stray files, a missing map, no
 * matching maps, a switched-off channel and the time text of frmBatch.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace MivoTra.Tests
{
    // One class: Class_Code keeps its bitmaps in static fields, so these tests must not run in parallel.
    public class PackerTests
    {
        static string NewFolder()
        {
            // The random parent folder keeps each test's files apart from earlier runs and other
            // tests; the inner folder is named Brick so every map name starts with Brick.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Brick");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a 16x16 JPEG filled with one grey level (0-255 in R, G and B alike), named Brick
        /// plus the suffix.
        /// </summary>
        static void Grey(string folder, string suffix, int level)
        {
            using (var bitmap = new Bitmap(16, 16))
            {
                using (var graphics = Graphics.FromImage(bitmap)) graphics.Clear(Color.FromArgb(level, level, level));
                bitmap.Save(Path.Combine(folder, "Brick" + suffix + ".jpg"), ImageFormat.Jpeg);
            }
        }

        /// <summary>
        /// The levels 200, 100 and 50 lie far enough apart that a swapped channel falls outside the
        /// tolerance of 5.
        /// </summary>
        static string FolderWithMaps()
        {
            string folder = NewFolder();
            Grey(folder, "_Roughness", 200);
            Grey(folder, "_Displacement", 100);
            Grey(folder, "_AO", 50);
            return folder;
        }

        // JPEG moves a uniform grey by a few levels at most.
        static void AssertRmaPixel(string folder, int red, int green, int blue)
        {
            using (var rma = new Bitmap(Path.Combine(folder, "Brick_RMA.jpg")))
            {
                // Samples the centre of the 16x16 inputs; because they are uniform, one pixel
                // stands for the whole channel.
                Color pixel = rma.GetPixel(8, 8);
                Assert.InRange(pixel.R, red - 5, red + 5);
                Assert.InRange(pixel.G, green - 5, green + 5);
                Assert.InRange(pixel.B, blue - 5, blue + 5);
            }
        }

        [Fact]
        public void LoadFolder_packs_roughness_metallic_and_ao_into_one_rma_jpeg()
        {
            string folder = FolderWithMaps();
            // The random parent holds only Brick, so its subfolder list is just this one folder.
            Class_Code.LoadFolder(folder, Directory.GetDirectories(Path.GetDirectoryName(folder)), "_Roughness", "_Displacement", "_AO");
            AssertRmaPixel(folder, 200, 100, 50);
        }

        [Fact]
        public void LoadFolder_packs_the_maps_when_the_folder_tree_holds_other_files()
        {
            string folder = FolderWithMaps();
            // Adds a subfolder with a text file and a small JPEG that match none of the suffixes;
            // the packed pixel must stay unchanged.
            string source = Directory.CreateDirectory(Path.Combine(folder, "Source")).FullName;
            File.WriteAllText(Path.Combine(source, "notes.txt"), "not an image");
            using (var thumbnail = new Bitmap(4, 4)) thumbnail.Save(Path.Combine(source, "thumbnail.jpg"), ImageFormat.Jpeg);
            Class_Code.LoadFolder(folder, new[] { folder }, "_Roughness", "_Displacement", "_AO");
            AssertRmaPixel(folder, 200, 100, 50);
        }

        [Fact]
        public void LoadFolder_packs_a_missing_metallic_map_as_zero_not_the_previous_folders()
        {
            string first = FolderWithMaps(), second = FolderWithMaps();
            File.Delete(Path.Combine(second, "Brick_Displacement.jpg"));
            // A complete folder is packed first, so the static fields hold a green map of 100; the
            // second folder lacks _Displacement and must give 0, not that leftover.
            Class_Code.LoadFolder(first, new[] { first }, "_Roughness", "_Displacement", "_AO");
            Class_Code.LoadFolder(second, new[] { second }, "_Roughness", "_Displacement", "_AO");
            AssertRmaPixel(second, 200, 0, 50);
        }

        [Fact]
        public void LoadFolder_without_matching_textures_writes_nothing()
        {
            string folder = NewFolder();
            Grey(folder, "_Normal", 128);
            Class_Code.LoadFolder(folder, new[] { folder }, "_Roughness", "_Displacement", "_AO");
            // Searches the whole random parent, subfolders included, so an RMA file written
            // anywhere fails the test.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(folder), "*RMA*", SearchOption.AllDirectories));
        }

        [Fact]
        public void A_channel_switched_off_is_packed_as_zero()
        {
            string folder = FolderWithMaps();
            // Drives the open, process and save steps one at a time, with the middle flag off;
            // green must read 0 while red and blue keep their maps.
            Class_Code.OpenTextureInFolder(folder, "_Roughness", "_Displacement", "_AO");
            Class_Code.ProcessTextureFile(true, false, true);
            Class_Code.SaveFile(folder);
            AssertRmaPixel(folder, 200, 0, 50);
        }

        [Fact]
        public void Timeformat_pads_seconds_and_adds_minutes_from_one_minute()
        {
            using (var form = new frmBatch())
            {
                // 5 gives padded seconds only; 65 splits into 1 minute and 5 seconds, both padded
                // to two digits.
                Assert.Equal("05 seconds", form.timeformat(5));
                Assert.Equal("01 minutes and 05 seconds", form.timeformat(65));
            }
        }
    }
}
