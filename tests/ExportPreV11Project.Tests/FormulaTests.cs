/*
 * Tests formula conversion through AOLGUIUtils's TID and tag-name maps, and when the old-config
 * map gets filled.
 */
using System.Data;
using AOLUtils;
using Xunit;

namespace ExportPreV11Project.Tests
{
    public class FormulaTests
    {
        /// <summary>
        /// These rows map TID 7 to FI101.PV and TID 12 to TI200.
        /// </summary>
        private static DataTable TagRows()
        {
            DataTable rs = new DataTable();
            rs.Columns.Add("TID", typeof(int));
            rs.Columns.Add("TagName", typeof(string));
            rs.Rows.Add(7, "FI101.PV");
            rs.Rows.Add(12, "TI200");
            return rs;
        }

        [Fact]
        public void I2STurnsTIDsIntoTheNamesOfTheMaps()
        {
            // With true, the call also fills DicTIDTagNameFromOldConfig, which is checked below.
            Assert.Equal("", AOLGUIUtils.UpdateTIDTagNameDicsViaRS(true, TagRows()));
            string sNew;
            string sErr = TagGroup.ConvertFormula("I2S", "[7] + 2*[12] + 'it''s'", AOLGUIUtils.GetTagNameFromTID, AOLGUIUtils.GetTIDFromTagName, out sNew, false);
            Assert.Equal("", sErr);
            Assert.Equal("[FI101.PV] + 2*[TI200] + 'it''s'", sNew);
            Assert.Equal("FI101.PV", AOLGUIUtils.DicTIDTagNameFromOldConfig["7"]);

            // TID 99 is not among the rows, so the error is expected to mention it.
            sErr = TagGroup.ConvertFormula("I2S", "[7] + [99]", AOLGUIUtils.GetTagNameFromTID, AOLGUIUtils.GetTIDFromTagName, out sNew, false);
            Assert.Contains("99", sErr);
        }

        [Fact]
        public void OldConfigMapIsFilledForExportOnly()
        {
            // The map is reset first, so a leftover value from another test can't hide that false
            // leaves it unset.
            AOLGUIUtils.DicTIDTagNameFromOldConfig = null;
            Assert.Equal("", AOLGUIUtils.UpdateTIDTagNameDicsViaRS(false, TagRows()));
            Assert.Null(AOLGUIUtils.DicTIDTagNameFromOldConfig);
        }
    }
}
