using System.Linq;
using AOLUtils;
using Xunit;

// The schema and the tag maps are static, so the test classes run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExportPreV11Project.Tests
{
    public class TextTableTransferTests
    {
        public TextTableTransferTests()
        {
            Assert.Equal("", AOLSystemHelper.InitializeSchema());
        }

        [Fact]
        public void NonDecimalTransferEmptiesEachTextTableAndCopiesOnlyGivenNonNumericFields()
        {
            string[] arrCommand;
            string[] arrTags = { "TID", "TagName", "Formula", "LowerPlotScale", "InitTag" };
            string sErr = AOLSystemHelper.CommandsForTransferNonDecimalDataToTextTables(false, 0, ProjectExportTypeEnum.App, null, null,
                new[] { "ProjectName" }, new[] { "MID", "ModelName" }, arrTags, new[] { "VarID", "Name" }, new[] { "ID", "UnitsType" },
                new[] { "UID", "Name" }, new string[0], new string[0], new string[0], new string[0], out arrCommand);
            Assert.Equal("", sErr);

            int iInsert = arrCommand.ToList().IndexOf("INSERT INTO textTags ([TID], [TagName], [Formula]) SELECT [TID], [TagName], [Formula] FROM Tags");
            Assert.True(iInsert > 0);
            Assert.Equal("DELETE FROM textTags", arrCommand[iInsert - 1]);
            // A table with no array takes the schema's fields: the key, but not its foreign key or picture.
            Assert.Contains("INSERT INTO textImageDisplay ([ImageID]) SELECT [ImageID] FROM ImageDisplay", arrCommand);
            // An empty array is a table that the old database lacks, and a plant-data table belongs to the other call.
            Assert.DoesNotContain(arrCommand, sCmd => sCmd.Contains("textXFiles") || sCmd.Contains("textDCRuns"));

            sErr = AOLSystemHelper.CommandsForTransferPlantDataNonDecimalDataToTextTables(ProjectExportTypeEnum.App, new[] { "DCRunID", "Name" }, new string[0],
                new string[0], new string[0], new string[0], null, null, null, null, null, null, out arrCommand, null, null, null, null, null);
            Assert.Equal("", sErr);
            Assert.Equal(new[] { "DELETE FROM textDCRuns", "INSERT INTO textDCRuns ([DCRunID], [Name]) SELECT [DCRunID], [Name] FROM DCRuns" }, arrCommand);
        }

        [Fact]
        public void DecimalStepExcludesTheForeignKeysThatTheForeignKeyStepConverts()
        {
            var dicExcluded = AOLSystemHelper.m_dicExcludedFieldsForToTextTableDuringExport;
            Assert.True(dicExcluded["TAGS"].ContainsKey("INITTAG"));
            Assert.True(dicExcluded["TAGS"].ContainsKey("UNITTYPE"));
            Assert.False(dicExcluded["TAGS"].ContainsKey("LOWERPLOTSCALE"));
            Assert.True(dicExcluded["VARIABLES"].ContainsKey(AOLConstants.garrVTLinkFldName[31].ToUpper()));
            Assert.True(dicExcluded["MODELS"].ContainsKey("WATCHDOG"));
        }
    }
}
