using System.Collections.Generic;

namespace AOLUtils
{
    public class AOLTableInfo
    {
        public string TableName;
        // The key field, "" where the table has none.
        public string KeyField;
        // Plant-data tables exist only in databases newer than 35.5.
        public bool IsPlantData;
        // The field names in the schema's order.
        public List<string> lstFieldNames = new List<string>();
        // Upper-case field name to its info.
        public Dictionary<string, AOLFieldInfo> dicAOLFieldInfo = new Dictionary<string, AOLFieldInfo>();
    }

    public class AOLFieldInfo
    {
        public string FieldName;
        public short DataTypeID;
        // A foreign key holds an ID that the export turns into a name.
        public bool IsFKey;
        // A field of the text table alone.
        public bool IsTextTableOnly;
    }
}
