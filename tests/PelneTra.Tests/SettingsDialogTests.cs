using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static PelneTra.Tests.UiHelper;

namespace PelneTra.Tests
{
    /// <summary>
    /// The settings window and the Users tab's dialogs, created and shown as settingForm does,
    /// pressed with PerformClick.
    /// </summary>
    public class SettingsDialogTests : IDisposable
    {
        private readonly TestDataBase db = TestDataBase.Create();
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own database file and
        /// window.
        /// </summary>
        private readonly settingForm settings = new settingForm();

        public SettingsDialogTests()
        {
            settings.DataBaseRef = db;
            // Create made Admin at index 0, so Dana is at index 1 and there are two users.
            db.AddUser("Dana", "abcd", "dana@mail.example", false);
        }

        public void Dispose()
        {
            settings.Dispose();
        }

        private AddUser showAddUser(bool update, string name, string password, string email)
        {
            // The fields are set before Show, as settingForm does.
            AddUser dialog = new AddUser { settingRef = settings, m_databaseRef = db, m_UpdateUser = update };
            dialog.Show();
            Field<TextBox>(dialog, "textBoxName").Text = name;
            Field<TextBox>(dialog, "textBoxPassword").Text = password;
            Field<TextBox>(dialog, "textBoxEmail").Text = email;
            return dialog;
        }

        [Fact]
        public void AddUserAddsAndSaves()
        {
            AddUser dialog = showAddUser(false, "Noa", "pass1", "noa@mail.example");
            // The confirmation box would block the click; Answering closes it and returns its
            // text.
            string message = Answering(() => Field<Button>(dialog, "buttonApply").PerformClick());

            Assert.Contains("user Noa Was added", message);
            Assert.False(dialog.Visible);
            // Reading the file again shows that the user was saved, not only added in memory.
            DataBase loaded = db.Reload();
            // Admin, Dana and Noa, with Noa at index 2.
            Assert.Equal(3, loaded.getNumUsers());
            Assert.Equal("pass1", loaded.getUserPassword(2));
        }

        [Theory]
        [InlineData("Da na", "pass1", "danana@mail.example", "textBoxName")]
        [InlineData("Noa", "pass1", "noa.mail.example", "textBoxEmail")]
        public void AddUserRefusesABadFieldAndStoresNothing(string name, string password, string email, string refused)
        {
            AddUser dialog = showAddUser(false, name, password, email);
            Field<Button>(dialog, "buttonApply").PerformClick();

            Assert.Equal(2, db.getNumUsers());
            // The dialog reports its errors through the settings window's error provider.
            Assert.NotEqual("", settings.errorProvider1.GetError(Field<TextBox>(dialog, refused)));
            Assert.True(dialog.Visible);
        }

        [Fact]
        public void UpdateUserChangesPasswordAndEmail()
        {
            // Lower-case "dana" still finds Dana.
            AddUser dialog = showAddUser(true, "dana", "wxyz", "dana2@mail.example");
            string message = Answering(() => Field<Button>(dialog, "buttonApply").PerformClick());

            Assert.Contains("Was updated", message);
            Assert.Equal("wxyz", db.getUserPassword(1));
            Assert.Equal("dana2@mail.example", db.getUserEmail(1));
        }

        [Fact]
        public void UpdateOfAnUnknownNameChangesNothing()
        {
            AddUser dialog = showAddUser(true, "Nobody", "wxyz", "nobody@mail.example");
            Field<Button>(dialog, "buttonApply").PerformClick();

            Assert.Equal("abcd", db.getUserPassword(1));
            Assert.Equal(2, db.getNumUsers());
            Assert.NotEqual("", settings.errorProvider1.GetError(Field<TextBox>(dialog, "textBoxName")));
        }

        [Fact]
        public void GeneralSettingsStoreTheServerAndThePedallingPerCoupon()
        {
            settings.m_sqlClientRef = new CsqlClient { m_dataBaseRef = db };
            settings.Show();
            Field<TabControl>(settings, "tabControl1").SelectedIndex = 1;
            Button apply = Field<Button>(settings, "buttonGnrlSettings");
            // Apply stays disabled until a field changes.
            Assert.False(apply.Enabled);

            // The server name alone enables Apply.
            Field<TextBox>(settings, "textBoxServer").Text = "127.0.0.1";
            Assert.True(apply.Enabled);
            Field<NumericUpDown>(settings, "numericCupponsPaddle").Value = 500;
            apply.PerformClick();

            DataBase loaded = db.Reload();
            Assert.Equal("127.0.0.1", loaded.getServerName());
            // The general value is read at index 0.
            Assert.Equal(500, loaded.getPedalingPerCupon(0));
            settings.Hide();
            // Showing the window again reloads the control from the stored value.
            settings.Show();
            Assert.Equal(500, Field<NumericUpDown>(settings, "numericCupponsPaddle").Value);
        }

        [Fact]
        public void RemoveUserTakesItOffTheListAndKeepsTheOthersSyncedData()
        {
            db.AddUser("Noa", "pass1", "noa@mail.example", false);
            // Noa's last merge with the server: credit 5.
            db.handleSqlUpdate(2, 5, 3);
            db.setUpdtedData(2);
            settings.Show();
            ComboBox users = Field<ComboBox>(settings, "comboBoxUsers");
            // Index 1 is Dana, so removing her moves Noa from index 2 to 1.
            users.SelectedIndex = 1;
            Answering(() => Field<Button>(settings, "buttonRemoveUsr").PerformClick());

            Assert.Equal(new object[] { "Admin", "Noa" }, users.Items.Cast<object>().ToArray());
            // The next merge for Noa, now at index 1, applies her own staged data.
            db.setUpdtedData(1);
            Assert.Equal(5, db.getUserCredit(1));
        }

        [Fact]
        public void TimePerDayStoresMinutesAndResetsTodaysAllowance()
        {
            // DayOfWeek counts from Sunday = 0, the same order as dailyData.
            int today = (int)DateTime.Now.DayOfWeek;
            UpdateUseTime dialog = new UpdateUseTime { DataBaseRef = db };
            dialog.updateNumeric(1);
            dialog.Show();
            Field<NumericUpDown[]>(dialog, "numericMinutes")[today].Value = 45;
            Field<Button>(dialog, "buttonApply").PerformClick();

            Assert.Equal(45, db.getUserData(1).dailyData[today].MinPerDay);
            // 45 min × 60 000 ms = 2 700 000 ms; today's allowance is set to the new minutes.
            Assert.Equal(45 * 60000, db.getUserTotalTime(1));
            Assert.False(dialog.Visible);
        }

        [Fact]
        public void InstantBonusAddsCouponsAndMinutes()
        {
            // Credit 1 and coupon time 60 000 ms, i.e. 1 minute.
            db.setUserCreditAndCupponTime(1, 1, 60000);
            UseBonus dialog = new UseBonus { DataBaseRef = db };
            dialog.setUser(1);
            dialog.Show();
            Field<NumericUpDown>(dialog, "numericCuppons").Value = 2;
            Field<NumericUpDown>(dialog, "numericTime").Value = 10;
            Field<Button>(dialog, "buttonApply").PerformClick();

            Assert.Equal(3, db.getUserCredit(1));
            // 1 + 10 minutes = 11 × 60 000 ms.
            Assert.Equal(11 * 60000, db.getUserCupponTime(1));
        }

        [Fact]
        public void SportDefinitionsSurviveARestart()
        {
            CSportDefinitions dialog = new CSportDefinitions { DataBaseRef = db };
            dialog.setUser(1);
            dialog.Show();
            // The default minimum speed is 10.
            Assert.Equal(10, Field<NumericUpDown>(dialog, "numericSpeed").Value);
            Field<NumericUpDown>(dialog, "numericSpeed").Value = 15;
            Field<NumericUpDown>(dialog, "numericPedaling").Value = 300;
            Field<Button>(dialog, "buttonApply").PerformClick();

            DataBase loaded = db.Reload();
            Assert.Equal(15, loaded.getMinimumSpeed(1));
            Assert.Equal(300, loaded.getPedalingPerCupon(1));
        }

        [Fact]
        public void TimeSelectCopiesSundayToEveryDayAndSaves()
        {
            SelectionTable.TimeSelect dialog = new SelectionTable.TimeSelect("Dana", 1, db.getUsrLimits(1), db.Names, settings);
            dialog.Show();
            Assert.Equal("Update users limits Dana", dialog.Text);
            Field<NumericUpDown[]>(dialog, "numericMinutes")[0].Value = 30;
            // The second index selects one of three periods per day; only period 1 is set.
            Field<NumericUpDown[,]>(dialog, "numericStrtHr")[0, 1].Value = 8;
            Field<NumericUpDown[,]>(dialog, "numericEndHr")[0, 1].Value = 9;
            Field<NumericUpDown[,]>(dialog, "numericEndMin")[0, 1].Value = 30;
            Field<CheckBox>(dialog, "checkBoxSameTime").Checked = true;
            Field<Button>(dialog, "buttonSave").PerformClick();

            DataBase.t_UserData dana = db.Reload().getUserData(1);
            for (int day = 0; day < 7; day++)
            {
                Assert.Equal(30, dana.dailyData[day].MinPerDay);
                // Periods 0 and 2 stay at 0; Sunday's period 1 is copied to every day.
                Assert.Equal(new[] { 0, 8, 0 }, dana.dailyData[day].StrtHr);
                Assert.Equal(new[] { 0, 9, 0 }, dana.dailyData[day].EndHr);
                Assert.Equal(new[] { 0, 30, 0 }, dana.dailyData[day].EndMin);
            }
            // Save closes and disposes the dialog.
            Assert.True(dialog.IsDisposed);
        }

        [Fact]
        public void TimeSelectCancelChangesNothing()
        {
            SelectionTable.TimeSelect dialog = new SelectionTable.TimeSelect("Dana", 1, db.getUsrLimits(1), db.Names, settings);
            dialog.Show();
            Field<NumericUpDown[]>(dialog, "numericMinutes")[3].Value = 30;
            Field<Button>(dialog, "buttonCancel").PerformClick();

            // Day 3 was changed and then cancelled, so it keeps its stored 0.
            Assert.Equal(0, db.getUserData(1).dailyData[3].MinPerDay);
        }
    }
}
