namespace PelneTra
{
    /// <summary>
    /// Shared constants. eSTRING_NAMES gives the DataBase.Names index of each caption.
    /// </summary>
    public class Commen
    {
        public enum eSTRING_NAMES
        {
            CREATE_NEW_ACCOUNT = 29,
            ADMIN_NAME = 30,
            ADMIN_PASSWORD = 31,
            USER_EMAIL = 32,
            TITLE_SETTING = 142,
            SETTING_FORM_DIALOG = 143
        }
    }
}
