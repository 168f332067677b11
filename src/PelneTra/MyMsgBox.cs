namespace PelneTra
{
    /// <summary>
    /// Message box holder of the lock screen; MainForm gives it the database.
    /// </summary>
    public class MyMsgBox
    {
        public DataBase m_DataBaseRef;
    }
}
