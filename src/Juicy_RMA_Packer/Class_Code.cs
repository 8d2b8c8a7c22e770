using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;


namespace MivoTra
{
    /// <summary>
    /// Shared static state for one pass. OpenTextureInFolder fills the maps and RMA_SaveName,
    /// ProcessTextureFile packs them into bmCombined, and SaveFile writes it, so they must run in
    /// that order.
    /// </summary>
    public class Class_Code
    {
        public static string CompleteFileLOC = "";
        public static int imgWidth = 1, imgHeight = 1;
        public static string RMA_SaveName = "";
        public static PictureBox RMA_Image = new PictureBox();
        public static string SelectedFilePath = "";
        // Variables for image add and process processBitmap
        public static Bitmap bmRoughness = null;
        public static Bitmap bmMetallic = null;
        public static Bitmap bmAO = null;
        public static Bitmap bmCombined = null;


        public static void OpenTextureInFolder(string FilePath, string RFileName, string MFileName, string AFileName)
        {
            PictureBox pbTemp2 = new PictureBox();
            bmRoughness?.Dispose(); bmMetallic?.Dispose(); bmAO?.Dispose(); bmCombined?.Dispose(); // Frees the previous folder's maps, or a batch keeps them all in memory
            bmRoughness = bmMetallic = bmAO = bmCombined = null; // A map this folder lacks must not be the previous folder's
            DirectoryInfo directoryInfo = new DirectoryInfo(FilePath); //Sets the directory to be read from
            FileInfo[] allFilesInDirectory = directoryInfo.GetFiles("*.jpg"); //Spits out all files in the
            // This loop only measures; imgWidth and imgHeight end up holding the size of the last
            // .jpg found, subfolders included.
            string[] files = Directory.GetFiles(FilePath, "*.jpg", SearchOption.AllDirectories);
            try
            {
                foreach (string curFile in files)
                {
                    using (var img = Image.FromFile(curFile))
                    {
                        imgWidth = img.Width;
                        imgHeight = img.Height;
                    }
                }
                foreach (FileInfo file in allFilesInDirectory)
                {
                    CompleteFileLOC = Path.Combine(FilePath, file.Name); 
                    // The three checks are separate ifs, so one name can fill more than one map,
                    // and a later matching file replaces an earlier one.
                    if (file.Name.Contains(RFileName))
                    {
                        pbTemp2.Load(CompleteFileLOC);
                        bmRoughness = new Bitmap(pbTemp2.Image); // - We need to make sure bitmaps aren't stored as only 8 bit images otherwise we get an index out of bounds exception, 3 channels needed
                        // The packed result starts as a copy of the roughness map and is
                        // overwritten in place; bmCombined is only set when a roughness file is
                        // found.
                        bmCombined = new Bitmap(pbTemp2.Image);
                        // Example: "Brick_Roughness.jpg" is 19 chars, minus (10 + 3) keeps 6,
                        // giving "Brick_RMA.jpg". The key must sit right before the extension; a
                        // shorter name makes Substring throw, which the catch reports.
                        RMA_SaveName = file.Name.Substring(0, (file.Name.Length - (RFileName.Length + 3))) + "RMA.jpg"; // 3 is to account for .jpg
                    }
                    if (file.Name.Contains(MFileName))
                    {
                        pbTemp2.Load(CompleteFileLOC);
                        bmMetallic = new Bitmap(pbTemp2.Image);
                        RMA_SaveName = file.Name.Substring(0, (file.Name.Length - (MFileName.Length + 3))) + "RMA.jpg";
                    }
                    if (file.Name.Contains(AFileName))
                    {
                        pbTemp2.Load(CompleteFileLOC);
                        bmAO = new Bitmap(pbTemp2.Image);
                        RMA_SaveName = file.Name.Substring(0, (file.Name.Length - (AFileName.Length + 3))) + "RMA.jpg"; //subtracts "AO.jpg" - length from directory to play nicely with batch procceses
                    }
                    pbTemp2.Image?.Dispose(); // The maps are copies, so the loaded file can go
                }
            }
            catch(Exception e)
            {
                MessageBox.Show("Error! - Can't open file! - File path: " + CompleteFileLOC + Environment.NewLine + "Error: " + e);
            }
            pbTemp2.Dispose();
        }

        /// <summary>
        /// Packs roughness into red, metallic into green and AO into blue of bmCombined. For grey
        /// maps every channel holds the same value, so reading a different byte from each source
        /// gives the same result.
        /// </summary>
        public static unsafe void ProcessTextureFile(bool IsREnabled, bool IsGEnabled, bool IsBEnabled)
        {
            
            Bitmap processedBitmap = bmCombined;
            
            if(processedBitmap == null)
            {
                MessageBox.Show("processedBitmap = null");
            }
            try
            {

                //We need to get the texture's data
                //We need to lockbits. In GDI+, lock/unlock bits is like saying. ok hands off texture data. You cant touch it
                //and then release the bits, so we can go back to doing regular changes
                if (bmMetallic == null) { bmMetallic = new Bitmap(processedBitmap.Width, processedBitmap.Height); } // A missing map packs as 0, like a switched off channel
                if (bmAO == null) { bmAO = new Bitmap(processedBitmap.Width, processedBitmap.Height); }
                BitmapData bitmapData = processedBitmap.LockBits(new Rectangle(0, 0, processedBitmap.Width, processedBitmap.Height), ImageLockMode.ReadWrite, processedBitmap.PixelFormat);
                BitmapData bitmapDataR = bmRoughness.LockBits(new Rectangle(0, 0, bmRoughness.Width, bmRoughness.Height), ImageLockMode.ReadWrite, bmRoughness.PixelFormat);
                BitmapData bitmapDataG = bmMetallic.LockBits(new Rectangle(0, 0, bmMetallic.Width, bmMetallic.Height), ImageLockMode.ReadWrite, bmMetallic.PixelFormat);
                BitmapData bitmapDataB = bmAO.LockBits(new Rectangle(0, 0, bmAO.Width, bmAO.Height), ImageLockMode.ReadWrite, bmAO.PixelFormat);


                // Taken from bmCombined only, yet the same offsets are used on all four bitmaps,
                // so each must have this many bytes per pixel.
                int bytesPerPixel = System.Drawing.Image.GetPixelFormatSize(processedBitmap.PixelFormat) / 8;
                // Roughness is left out because bmCombined is a copy of it and shares its size.
                // Example: 4096 wide with a 2048 wide AO map packs 2048 pixels, 8192 bytes at 4
                // per pixel.
                int heightInPixels = Math.Min(processedBitmap.Height, Math.Min(bmMetallic.Height, bmAO.Height)); // so we know exactly how many bits are in the texture.
                int widthInBytes = Math.Min(processedBitmap.Width, Math.Min(bmMetallic.Width, bmAO.Width)) * bytesPerPixel; // same thing, but the size in pixel instead for iterating

                byte* PtrFirstPixel = (byte*)bitmapData.Scan0; // This is a poiner. Pointers are memory locations, this specific location we are looking for is the 'Scan0';
                //                                                   Locks the bits in the "dirty" block
                byte* PtrFirstPixelR = (byte*)bitmapDataR.Scan0;
                byte* PtrFirstPixelG = (byte*)bitmapDataG.Scan0;
                byte* PtrFirstPixelB = (byte*)bitmapDataB.Scan0;

                // Each row writes only its own line of bmCombined, so rows need no locking;
                // Parallel.For returns only after every row is done, before the unlocks.
                Parallel.For(0, heightInPixels, y =>
                {
                    byte* currentLinePtr = PtrFirstPixel + y * bitmapData.Stride;
                    byte* currentLinePtrR = PtrFirstPixelR + y * bitmapDataR.Stride;
                    byte* currentLinePtrG = PtrFirstPixelG + y * bitmapDataG.Stride;
                    byte* currentLinePtrB = PtrFirstPixelB + y * bitmapDataB.Stride;
                    for (int px = 0; px < widthInBytes; px += bytesPerPixel)
                    {
                        int thisColorRed = currentLinePtrR[px];
                        int thisColorGreen = currentLinePtrG[px + 1];
                        int thisColorBlue = currentLinePtrB[px + 2];


                        // Checks if the R, G, or B is enabled - Feel free to change all 'if's into elses depending on your use case
                        if (IsREnabled == false) { thisColorRed = 0; }
                        if (IsGEnabled == false) { thisColorGreen = 0; }
                        if (IsBEnabled == false) { thisColorBlue = 0; }

                        // Sets the bitmap value of each pixel
                        currentLinePtr[px + 2] = (byte)thisColorRed;
                        currentLinePtr[px + 1] = (byte)thisColorGreen;
                        currentLinePtr[px] = (byte)thisColorBlue;
                    }
                });

                processedBitmap.UnlockBits(bitmapData); // UNLOCK ALL BITMAP DATA
                bmRoughness.UnlockBits(bitmapDataR);
                bmMetallic.UnlockBits(bitmapDataG);
                bmAO.UnlockBits(bitmapDataB);
            }
            catch(Exception e)
            {
                MessageBox.Show("Error!  - Can't Load file" + Environment.NewLine + "Is your directory set correctly? " + Environment.NewLine + "Maybe you don't have those files in the directory?" + Environment.NewLine + "Error: " + e);
            }

         

        }

    

        public static void SaveFile(string SaveLocation)
        {
            try
            {
                RMA_Image.Image = bmCombined; // Sets the picturebox, not needed but here just incase. This never updates lol
                RMA_Image.Image.Save(Path.Combine(SaveLocation, RMA_SaveName), ImageFormat.Jpeg); // Saves as jpeg, this is needed for 'jpg'. change to .png for speed, but larger files
            }
            catch(Exception e)
            {
                MessageBox.Show("Error - Can't save for some reason. Trying to save at location: " +SaveLocation+"\\"+RMA_SaveName+ Environment.NewLine + "ERROR: " + e);
            }
        }

        /// <summary>
        /// Searches every file in the folder and its subfolders. Contains is case sensitive and
        /// tests the whole path, so a matching folder name also counts, and an empty key matches
        /// every path.
        /// </summary>
        public static void LoadFolder(string folder, string[] folderList , string RFileName, string MFileName, string AFileName)
        {
            bool isValid = false; // (Tries to) make sure that there are actually tex files in the dir
            string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            foreach(string curFile in files) // Searches all files and folders
            {
                if(curFile.Contains(RFileName) || curFile.Contains(MFileName) || curFile.Contains(AFileName))
                {
                    isValid = true; // Let's us know if it has atleast 1 of the given strings. If we used 'and', we couldn't export textures that don't have metallic.
                }
            }
            if(isValid)
            {
                OpenTextureInFolder(folder, RFileName, MFileName, AFileName);
                // Batch mode always keeps all three channels and saves the result into the folder
                // it read from.
                ProcessTextureFile(true, true, true);
                SaveFile(folder);
            }
        }

    }
}
