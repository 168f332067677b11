using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PelneTra;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelneTra.Tests
{
    /// <summary>
    /// DataBase with its data file and language folder in a temporary folder of its own.
    /// </summary>
    public class TestDataBase : DataBase
    {
        public readonly string Folder;

        public TestDataBase(string folder = null) : base(LangEnum.eEnglish)
        {
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "PelneTraTests", Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Folder);
            m_sqlClientRef = new CsqlClient { m_dataBaseRef = this };
        }

        public override string getFullFileName() { return Folder + getFileName(); }
        public override string getFullPathName() { return Folder; }

        /// <summary>
        /// A new database with the admin Admin/1234, as the registration window makes it.
        /// </summary>
        public static TestDataBase Create()
        {
            TestDataBase db = new TestDataBase();
            // A file of an unknown version loads nothing, so Init opens no registration window.
            File.WriteAllBytes(db.getFullFileName(), BitConverter.GetBytes(0));
            db.Init();
            db.startNewDataBase("Admin", "1234", "admin@mail.example");
            return db;
        }

        /// <summary>
        /// The same file read again by a new instance, as at the program's next start.
        /// </summary>
        public TestDataBase Reload()
        {
            TestDataBase db = new TestDataBase(Folder);
            db.Init();
            return db;
        }
    }

    public static class UiHelper
    {
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// Runs the action and answers every message box it opens with OK; returns their texts.
        /// </summary>
        public static string Answering(Action action)
        {
            string texts = "";
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        // Mono's message box keeps its text in a field of its own.
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        texts += text != null ? (string)text.GetValue(form) : "";
                        form.Close();
                        break;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
            }
            return texts;
        }
    }
}
