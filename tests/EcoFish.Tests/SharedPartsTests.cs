using System;
using System.IO;
using Microsoft.Xna.Framework;
using Shared.Graphics;
using Shared.Localization;
using Xunit;

namespace EcoFish.Tests
{
    /// <summary>
    /// Rules of the shared MathUtils and LocalizationManager.
    /// </summary>
    public class SharedPartsTests
    {
        /// <summary>
        /// Writes Content/Localization/strings.txt in a fresh folder, makes that folder the working
        /// directory (the file is read relative to it) and builds the manager.
        /// </summary>
        private static LocalizationManager LoadStrings(string fileText)
        {
            string dir = Path.Combine(Path.GetTempPath(), "EcoFishLoc" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, LocalizationManager.LocalizationDir));
            File.WriteAllText(Path.Combine(dir, LocalizationManager.LocalizationDir, "strings.txt"), fileText);

            string oldDir = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(dir);
                LocalizationManager.Destroy();
                LocalizationManager.Create();
                return LocalizationManager.Instance;
            }
            finally
            {
                Directory.SetCurrentDirectory(oldDir);
                LocalizationManager.Destroy();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Localization_ReadsTheColumnTheHeaderNamesForEnglish_AndUnknownKeysStayKeys()
        {
            LocalizationManager loc = LoadStrings("ID\tSpanish\tEnglish\nID_YES\tSi\tYes\nID_NO\tNo\n");

            Assert.Equal(Language.English, loc.Language);
            Assert.Equal("Yes", loc["ID_YES"]);
            // A row shorter than the column gives an empty text, not the key.
            Assert.Equal("", loc["ID_NO"]);
            Assert.Equal("ID_MISSING", loc["ID_MISSING"]);
        }

        [Fact]
        public void Localization_HeaderWithoutTheLanguage_FallsBackToTheFirstTextColumn()
        {
            LocalizationManager loc = LoadStrings("ID\tEN\tES\nID_YES\tYes\tSi\n");

            Assert.Equal("Yes", loc["ID_YES"]);
        }

        [Fact]
        public void MathUtils_AngleDistTakesTheShortWayAcrossTheHalfTurn()
        {
            // From 170 degrees to -170 degrees is a 20 degree turn onwards, not 340 back.
            float from = MathHelper.ToRadians(170.0f);
            float to = MathHelper.ToRadians(-170.0f);
            Assert.Equal(MathHelper.ToRadians(20.0f), MathUtils.AngleDist(to, from), 4);

            Assert.Equal(-MathHelper.PiOver2, MathUtils.ClampAngleToOneLoop(3.0f * MathHelper.PiOver2), 4);

            // ToVector undoes ToAngle: a heading along -Z on the XZ plane.
            Vector2 dir = MathUtils.ToVector(MathUtils.ToAngle(new Vector2(0.0f, -2.0f)));
            Assert.Equal(0.0f, dir.X, 4);
            Assert.Equal(-1.0f, dir.Y, 4);
        }

        [Fact]
        public void MathUtils_ResizeToFitKeepsTheAspectRatioAndCentres()
        {
            // A 4:3 logo in a 16:9 window fills the height, with equal bars left and right.
            Rectangle fitted = MathUtils.ResizeToFitKeepingAspectRation(new Rectangle(0, 0, 400, 300), new Rectangle(0, 0, 1280, 720));

            Assert.Equal(new Rectangle(160, 0, 960, 720), fitted);
        }
    }
}
