namespace AOLUtils
{
    // The application's content object. This program creates none: AOLGUIUtils.theWinAppContent
    // stays null.
    public class ClientAppContent
    {
        public string Pw;
        public ProjectInfo TheProjInfo;
    }

    public class ProjectInfo
    {
        public TagGroup theTagGroup;
    }
}
