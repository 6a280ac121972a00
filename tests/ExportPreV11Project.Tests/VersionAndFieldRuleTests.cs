/*
 * Tests the schema rules: which version a table first exists in, the field types of text tables,
 * and the dropping of obsolete or unknown fields.
 */
using System.Collections.Generic;
using AOLUtils;
using Xunit;

namespace ExportPreV11Project.Tests
{
    public class VersionAndFieldRuleTests
    {
        public VersionAndFieldRuleTests()
        {
            // xUnit builds a new instance for each test, so the schema is loaded before every
            // test.
            Assert.Equal("", AOLSystemHelper.InitializeSchema());
        }

        [Fact]
        public void PlantDataTablesExistOnlyAbove35Point5()
        {
            // 35.5 is not above the limit, but 36.0 is; Tags is expected to exist at both.
            Assert.False(AOLSystemHelper.TableExistsForGivenVersion(35.5f, "DCRuns"));
            Assert.True(AOLSystemHelper.TableExistsForGivenVersion(36.0f, "DCRuns"));
            Assert.True(AOLSystemHelper.TableExistsForGivenVersion(35.5f, "Tags"));
        }

        [Fact]
        public void TextTableFieldsHoldNamesForForeignKeysAndKeepNumberTypes()
        {
            string[] arrDType, arrFld;
            Assert.Equal("", AOLSystemHelper.GetTextTableFlds("Tags", out arrDType, out arrFld));
            List<string> lstFld = new List<string>(arrFld);
            // In the text table, the foreign key InitTag holds a name and is therefore Text, while
            // LowerPlotScale keeps its Double.
            Assert.Equal("Text", arrDType[lstFld.IndexOf("InitTag")]);
            Assert.Equal("Double", arrDType[lstFld.IndexOf("LowerPlotScale")]);
            Assert.NotEqual("", AOLSystemHelper.GetTextTableFlds("NoSuchTable", out arrDType, out arrFld));
        }

        [Fact]
        public void ObsoleteAndMissingFieldsAreDropped()
        {
            string[] arrSetup = { "ProjectName", "ObsoleteField" };
            // The obsolete field is removed and the array shrinks to one element.
            AOLSystemHelper.RemoveObsoleteFieldsInSetup(ref arrSetup);
            Assert.Equal(new[] { "ProjectName" }, arrSetup);

            Dictionary<string, string> dicFieldTags;
            ArrayUtils.Array2Dictionary(new[] { "TID", "TagName" }, out dicFieldTags);
            // OverrideTag is missing from the field dictionary and becomes null. Section2 is
            // missing too, but it is kept as a text-table-only field. The arrays keep their
            // length.
            string[] arrFld = { "TID", "TagName", "OverrideTag", "Section2" };
            string[] arrDType = { "Long", "Text", "Text", "Long" };
            Assert.Equal("", SQLDBUtils.RemoveNonExistentFields(dicFieldTags, ref arrFld, ref arrDType));
            Assert.Equal(new[] { "TID", "TagName", null, "Section2" }, arrFld);
            Assert.Equal(new[] { "Long", "Text", null, "Long" }, arrDType);
        }
    }
}
