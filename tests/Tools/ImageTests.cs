/*
 * Checks FastBitmap reads against one another, along with ImageProcessor's cropping and
 * template-matching scores. Test images are built pixel by pixel from a colour function, so every
 * expected value can be worked out by hand. Crops are checked by size and a sample pixel. Each
 * matching score is checked either by a zero at the template's exact source or by a small known
 * case.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Norletix.Tools.Bot;
using Xunit;

namespace Tests.Tools
{
    public class ImageTests
    {
        /// <summary>
        /// Builds a 24-bit RGB bitmap, setting each pixel from color(x, y) row by row.
        /// </summary>
        private static Bitmap Image(int width, int height, Func<int, int, Color> color)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, color(x, y));
            return bitmap;
        }

        /// <summary>
        /// A one-row bitmap whose pixels are given left to right.
        /// </summary>
        private static Bitmap Plain(params Color[] pixels) => Image(pixels.Length, 1, (x, y) => pixels[x]);

        [Fact]
        public void CachedLockedAndPlainReadsAgreeAndGrayscaleNeedsTheCache()
        {
            // Red steps 50 per column and green 100 per row, so the 5 × 3 image stays within 0–200
            // and every pixel is unique.
            Bitmap bitmap = Image(5, 3, (x, y) => Color.FromArgb(x * 50, y * 100, 7));
            var cached = new FastBitmap(bitmap);
            var plain = new FastBitmap(bitmap, false);
            Assert.True(cached.hasCache());
            // At (4, 2), red is 4 × 50 = 200 and green is 2 × 100 = 200.
            Assert.Equal(Color.FromArgb(200, 200, 7).ToArgb(), cached.getPixel(4, 2).ToArgb());
            // Uncached reads agree with cached ones, both before and while the bits are locked.
            Assert.Equal(cached.getPixel(3, 1).ToArgb(), plain.getPixel(3, 1).ToArgb());
            plain.lockBits();
            Assert.Equal(cached.getPixel(2, 2).ToArgb(), plain.getPixel(2, 2).ToArgb());
            plain.unlockBits();

            // Gray is (3R + 6G + B) / 10 in integers, so (600 + 1200 + 7) / 10 = 180. Without the
            // cache it reads 0.
            Assert.Equal((200 * 3 + 200 * 6 + 7) / 10, cached.getGrayScaledPixel(4, 2));
            Assert.Equal(0, plain.getGrayScaledPixel(4, 2));
        }

        [Fact]
        public void BlackBeltsAreTrimmedFromBothSides()
        {
            // Five black rows above and below a 40 × 30 image leave 40 × 20, starting on gray.
            Bitmap letterbox = Image(40, 30, (x, y) => y < 5 || y >= 25 ? Color.Black : Color.Gray);
            Bitmap trimmed = new ImageProcessor().trimBlackBelt(letterbox);
            Assert.Equal(new Size(40, 20), trimmed.Size);
            Assert.Equal(Color.Gray.ToArgb(), trimmed.GetPixel(0, 0).ToArgb());

            Bitmap pillarbox = Image(40, 30, (x, y) => x < 4 || x >= 36 ? Color.Black : Color.Gray);
            // Four black columns on each side leave 32 × 30.
            Assert.Equal(new Size(32, 30), new ImageProcessor().trimBlackBelt(pillarbox).Size);

            Bitmap full = Image(8, 6, (x, y) => Color.Gray);
            // With nothing to trim, the same Bitmap instance comes back.
            Assert.Same(full, new ImageProcessor().trimBlackBelt(full));
        }

        [Fact]
        public void QvgaCropsWideImagesToACentred4To3AndTrimImageRejectsOutOfRange()
        {
            // The 160 × 90 image has red bands at x < 20 and x ≥ 140. A centred 4:3 crop of 90
            // rows is 120 wide, exactly x 20 to 139, so the 320 × 240 result is blue even near its
            // left edge.
            Bitmap wide = Image(160, 90, (x, y) => x < 20 || x >= 140 ? Color.Red : Color.Blue);
            Bitmap qvga = new ImageProcessor().getQVGA(wide);
            Assert.Equal(new Size(320, 240), qvga.Size);
            Assert.Equal(Color.Blue.ToArgb(), qvga.GetPixel(2, 120).ToArgb());

            // trimImage takes x, y, width and height. A 20 × 20 cut at (150, 80) would cross the
            // 160 × 90 edges, so it gives null.
            Assert.Equal(new Size(3, 2), new ImageProcessor().trimImage(wide, 10, 10, 3, 2).Size);
            Assert.Null(new ImageProcessor().trimImage(wide, 150, 80, 20, 20));
        }

        [Fact]
        public void EveryScoreIsZeroOnTheRegionTheTemplateWasCutFrom()
        {
            var processor = new ImageProcessor();
            // Channels step by 37, 53 and 11, so regions at other offsets differ from the cut-out;
            // the (0, 0) check relies on this.
            Bitmap target = Image(12, 10, (x, y) => Color.FromArgb((x * 37) % 256, (y * 53) % 256, (x * y * 11) % 256));
            // A 5 × 4 template cut from (4, 3) of the target.
            var template = new FastBitmap(processor.trimImage(target, 4, 3, 5, 4));
            var fastTarget = new FastBitmap(target);
            double[] scores =
            {
                processor.getMatchingAns(fastTarget, template, 4, 3),
                processor.getMatchingAns(target, template, 4, 3),
                processor.getMatchingAnsDQX(target, template, 4, 3),
                processor.getMatchingAnsDQX(fastTarget, template, 4, 3),
                processor.getMatchingAnsX(target, template, 4, 3),
                processor.getColMatchingAns(target, template, 4, 3, 1, 2, 3),
                processor.getColMatchingAns(fastTarget, template, 4, 3, 1, 2, 3),
                processor.getBinMatchingAns(target, template, 4, 3, 100),
                processor.getBinMatchingGreenAns(target, template, 4, 3, 100),
                processor.getContrastedMatchingAns(target, template, 4, 3, 3, 6, 1),
            };
            // Each scorer gives 0 where the template was cut, for Bitmap and FastBitmap targets
            // alike where both are offered.
            Assert.All(scores, score => Assert.Equal(0, score));
            Assert.NotEqual(0, processor.getMatchingAns(target, template, 0, 0));
        }

        [Fact]
        public void ScoresOnKnownPixels()
        {
            var processor = new ImageProcessor();
            var white = new FastBitmap(Plain(Color.White, Color.White, Color.White, Color.White));
            // One pixel of four lands on the other side of threshold 128. 127.5 equals sqrt(255² /
            // 4), one full-range miss spread over four pixels.
            Assert.Equal(127.5, processor.getBinMatchingAns(Plain(Color.White, Color.Black, Color.White, Color.White), white, 0, 0, 128));
            // A red pixel has green 0, so the green-only scorer sees it as dark against white.
            Assert.Equal(127.5, processor.getBinMatchingGreenAns(Plain(Color.White, Color.Red, Color.White, Color.White), white, 0, 0, 128));

            // Red only: 100 against 40.
            var red = new FastBitmap(Plain(Color.FromArgb(100, 0, 0)));
            // Weights 1, 0, 0 ignore the 255 green and blue, leaving |100 − 40| = 60.
            Assert.Equal(60, processor.getColMatchingAns(Plain(Color.FromArgb(40, 255, 255)), red, 0, 0, 1, 0, 0));

            // Pixels dark in both add no error, but still count.
            var dark = new FastBitmap(Plain(Color.FromArgb(100, 100, 100), Color.FromArgb(200, 200, 200)));
            // 20 against 100 is dark in both and adds nothing, and 200 matches 200, so the score
            // is 0.
            Assert.Equal(0, processor.getMatchingAnsDQX(Plain(Color.FromArgb(20, 20, 20), Color.FromArgb(200, 200, 200)), dark, 0, 0));
            // 20 against 200 differs by 180 and both pixels count, giving sqrt(180² / 2) ≈ 127.28.
            Assert.Equal(Math.Sqrt(180 * 180 / 2.0), processor.getMatchingAnsDQX(Plain(Color.FromArgb(100, 100, 100), Color.FromArgb(20, 20, 20)), dark, 0, 0), 6);

            // Contrast is stretched, so only the order of the grey levels counts.
            var ramp = new FastBitmap(Plain(Color.FromArgb(10, 10, 10), Color.FromArgb(20, 20, 20)));
            // 100, 200 and 10, 20 rise together, so once stretched they match.
            Assert.Equal(0, processor.getContrastedMatchingAns(Plain(Color.FromArgb(100, 100, 100), Color.FromArgb(200, 200, 200)), ramp, 0, 0, 3, 6, 1));
            // The reversed order does not match.
            Assert.NotEqual(0, processor.getContrastedMatchingAns(Plain(Color.FromArgb(200, 200, 200), Color.FromArgb(100, 100, 100)), ramp, 0, 0, 3, 6, 1));
        }
    }
}
