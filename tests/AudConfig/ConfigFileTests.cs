/*
 * Drives the .cfg reader and writer through AudCfgMainConfigFileWrapper and AudCfgMainConfigFileIO
 * on files written into the sample Drawings folder, then reads each written file back with
 * AudConfigFiles.Lines. Each test starts with AudConfigFiles.Reset, so the wrapper cache and the
 * main cfg come fresh from the sample.
 */
using System.IO;
using System.Text;
using AudConfig;
using Xunit;

namespace Tests.AudConfig
{
    public class ConfigFileTests
    {
        private static string write(string name, string text)
        {
            string path = Path.Combine(AudConfigFiles.Drawings, name);
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes(text));
            // Clears the cached wrappers so that the next CreateWrapper reads this new file rather
            // than an earlier wrapper for the same path.
            AudCfgMainConfigFileWrapper.ClearWrapper();
            return path;
        }

        [Fact]
        public void PlainLinesAreReadAsVariablesAndZoneSectionsSplitByKind()
        {
            AudConfigFiles.Reset();
            string path = write("rules.cfg", "IntelliCADD configuration file.\r\n3Units=a=b\r\nNOVALUE\r\nTITLE=x\r\n" +
                "*ZONELIN,DI,2\r\nU   A     Oover\r\nU   B     Wunder\r\nU   C     Ccond\r\nU   D     Ggas\r\nU   E     Awater\r\nU   F     Ssewer\r\n" +
                "*ZONEBLK,00,1\r\nblock\r\n*OTHER\r\nlost\r\n");
            AudCfgMainConfigFileWrapper file = AudCfgMainConfigFileWrapper.CreateWrapper(path, true);
            // NOVALUE has no '=' and is not a variable. A leading digit is the level (3 here, or 0
            // when there is none, as TITLE shows when written back). The name is found in either
            // case, and the value keeps everything after the first '='.
            Assert.Equal(2, file.Variables.Count);
            Assert.Equal("a=b", file.Variables["UNITS"].Value);
            Assert.Equal(3, file.Variables["units"].Level);
            Assert.Equal(new[] { "UndergroundCable", "GasPipe", "WaterPipe", "Conduit", "OverheadWire", "Sewer", "Structure", "Unknow" }, file.ZoneEditorTableNames);
            Assert.Equal("U   C     Ccond", file.GetZoneEditorSection("Conduit")[0]);
            Assert.Equal("U   F     Ssewer", file.GetZoneEditorSection("Sewer")[0]);

            // Written back: one ZONELIN header for the line tables, fixed headers, unknown sections dropped.
            file.UpdateToFile();
            // Rows are written grouped in ZoneEditorTableNames order, so the B row comes first and
            // the A row fifth, and the *OTHER row "lost" is gone.
            Assert.Equal("3Units=a=b\n0TITLE=x\n*ZONELIN,DI,2\nU   B     Wunder\nU   D     Ggas\nU   E     Awater\nU   C     Ccond\nU   A     Oover\nU   F     Ssewer\n*ZONEBLK,00,1\nblock\n",
                AudConfigFiles.Lines(path));

            write("lf.cfg", "IntelliCADD configuration file.\n0UNITS=M\n");
            // A file with bare LF line endings is refused when it is opened for reading.
            Assert.Throws<AudCfgException>(() => new AudCfgMainConfigFileIO(Path.Combine(AudConfigFiles.Drawings, "lf.cfg")).OpenRead());
        }

        [Fact]
        public void WrittenLinesAreEncodedAndReadBackWhole()
        {
            AudConfigFiles.Reset();
            string lines = "0PASSW9=pass 9 / 0:23-7<>&+;\n*ZONEBLK,00,1\nU   MH-1        4X4       Manhole with a long description\n";
            string path = write("codec.cfg", "IntelliCADD configuration file.\r\n" + lines.Replace("\n", "\r\n"));
            // Clearing the wrapper on each pass makes every round read what the previous write
            // produced, so any drift between encoding and decoding would show up.
            for (int i = 0; i < 50; i++)
            {
                AudCfgMainConfigFileWrapper.ClearWrapper();
                Assert.True(AudCfgMainConfigFileWrapper.CreateWrapper(path, true).UpdateToFile());
                Assert.Equal(lines, AudConfigFiles.Lines(path));
            }
            Assert.DoesNotContain("PASSW9", Encoding.ASCII.GetString(File.ReadAllBytes(path)));
        }

        [Fact]
        public void ZoneRowsAreFixedWidthFieldsWithTheKindCodeOfTheirTable()
        {
            AudConfigFiles.Reset();
            AudCfgMainConfigFileWrapper file = AudCfgMainConfigFileWrapper.CreateWrapper(AudConfigFiles.MainCfg, true);
            AudCfgZoneEditorWrapper cables = file.CreateZoneEditorWrapper("UndergroundCable");
            Assert.StartsWith("<function><table><Zone>U</Zone><Unit>UG1</Unit><Kind>W</Kind><Size>1/0</Size><Material>CU</Material><Description>Underground primary</Description></table>", cables.GetXml());

            file.CreateZoneEditorWrapper("GasPipe").SetXml("<function><table><Zone>R</Zone><Unit>GAS-MAIN-12</Unit><Kind>X</Kind><Size>4</Size></table></function>");
            // Worked example: zone R is padded to four columns and the unit is cut to six
            // characters (GAS-MA). The kind is G from the GasPipe table instead of the given X,
            // and the size 4 follows.
            Assert.Equal("R   GAS-MAG4", file.GetZoneEditorSection("GasPipe")[0]);
            Assert.Null(file.CreateZoneEditorWrapper("NoSuchTable"));
        }
    }
}
