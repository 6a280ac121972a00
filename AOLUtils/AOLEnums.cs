namespace AOLUtils
{
    // Argument 10 of the command line gives the number.
    public enum AOLAppTypeEnum
    {
        ezAspenPlus = 1,
        ezAspenHysys = 2
    }

    public enum ProjectExportTypeEnum
    {
        App = 1,
        NewConfig = 2
    }

    // The value stored in Tags.TagType.
    public enum TagTypeEnum : short
    {
        strCalculated = 2
    }

    // The data types of the schema's fields (Schema.txt names them).
    public enum DataTypeEnum : short
    {
        eDTINT = 1,
        eDTDOUBLE = 2,
        eDTTEXT = 3,
        eDTMEMO = 4,
        eDTBOOL = 5,
        eDTBINARY = 6
    }
}
