namespace AOLUtils
{
    public static class AOLConstants
    {
        public static readonly char[] CharArrayVerticalBar = { '|' };
        public const string StringSemicolon = ";";

        // The Variables fields that link a variable to a tag. Index 0 is not used; 1 to 31 are the
        // fields, which the schema lists as tag foreign keys of Variables.
        public static readonly string[] garrVTLinkFldName =
        {
            "",
            "LinkTag1", "LinkTag2", "LinkTag3", "LinkTag4", "LinkTag5", "LinkTag6", "LinkTag7", "LinkTag8",
            "LinkTag9", "LinkTag10", "LinkTag11", "LinkTag12", "LinkTag13", "LinkTag14", "LinkTag15", "LinkTag16",
            "LinkTag17", "LinkTag18", "LinkTag19", "LinkTag20", "LinkTag21", "LinkTag22", "LinkTag23", "LinkTag24",
            "LinkTag25", "LinkTag26", "LinkTag27", "LinkTag28", "LinkTag29", "LinkTag30", "LinkTag31"
        };
    }
}
