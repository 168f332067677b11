using System;
using System.IO;
using System.Linq;
using Xunit;

namespace PelneTra.Tests
{
    /// <summary>
    /// The rules the lock screen rests on, through DataBase as the program uses it.
    /// </summary>
    public class DataBaseTests
    {
        [Fact]
        public void SaveThenLoadKeepsUsersLimitsAndSettings()
        {
            TestDataBase db = TestDataBase.Create();
            db.AddUser("Dana", "abcd", "dana@mail.example", false);
            // Each array holds one value per window, and only the first is set: 08:30 to 09:15 on
            // day 2 for user 1, with 45 minutes allowed.
            db.SetDailyData(45, new[] { 8, 0, 0 }, new[] { 30, 0, 0 }, new[] { 9, 0, 0 }, new[] { 15, 0, 0 }, 2, 1);
            db.setUserCredit(1, 3);
            db.setMinimumSpeed(1, 15);
            db.setPedalingPerCupon(1, 300);
            db.setHwType(DataBase.HwType.eloopBk);
            db.setHwPortName("/dev/ttyUSB1");

            DataBase loaded = db.Reload();

            // Two users: the admin at index 0 and Dana.
            Assert.Equal(2, loaded.getNumUsers());
            Assert.Equal("Dana", loaded.getUserName(1));
            Assert.Equal("abcd", loaded.getUserPassword(1));
            Assert.Equal("dana@mail.example", loaded.getUserEmail(1));
            Assert.Equal(3, loaded.getUserCredit(1));
            Assert.Equal(15, loaded.getMinimumSpeed(1));
            Assert.Equal(300, loaded.getPedalingPerCupon(1));
            Assert.Equal(DataBase.HwType.eloopBk, loaded.getHwType());
            Assert.Equal("/dev/ttyUSB1", loaded.getHwPortName());
            DataBase.t_UserData dana = loaded.getUserData(1);
            Assert.Equal(45, dana.dailyData[2].MinPerDay);
            Assert.Equal(new[] { 8, 30, 9, 15 }, new[] { dana.dailyData[2].StrtHr[0], dana.dailyData[2].StrtMin[0], dana.dailyData[2].EndHr[0], dana.dailyData[2].EndMin[0] });
            Assert.Equal("1234", loaded.getUserPassword(0));

            // A file cut short asks for a new admin, as a missing file does.
            File.WriteAllBytes(db.getFullFileName(), File.ReadAllBytes(db.getFullFileName()).Take(200).ToArray());
            // The registration form closes itself once shown, so Init does not wait for input, and
            // asked proves the form was opened.
            TestDataBase cut = new TestDataBase(db.Folder);
            CRegistrationForm registration = new CRegistrationForm { m_DatabaseRef = cut };
            bool asked = false;
            registration.Shown += (s, e) => { asked = true; registration.Close(); };
            cut.m_RegistrationFormRef = registration;
            Assert.False(cut.Init());
            Assert.True(asked);
            Assert.NotEqual("Admin", cut.getUserPassword(0));
        }

        [Fact]
        public void DailyAllowanceAndTimeWindows()
        {
            TestDataBase db = TestDataBase.Create();
            db.AddUser("Dana", "abcd", "dana@mail.example", false);
            int today = (int)DateTime.Now.DayOfWeek;

            // A new user has no window: outside the time zone, unless settings are open.
            Assert.False(db.UserInDayTimeLimits(1));
            db.SettingActive = true;
            Assert.True(db.UserInDayTimeLimits(1));
            db.SettingActive = false;

            // One window over the whole of today, 00:00 to 23:59.
            db.SetDailyData(45, new[] { 0, 0, 0 }, new[] { 0, 0, 0 }, new[] { 23, 0, 0 }, new[] { 59, 0, 0 }, today, 1);
            Assert.True(db.UserInDayTimeLimits(1));

            db.setNewDayUserlimits(1, true);
            // 45 minutes in milliseconds: 2 700 000.
            Assert.Equal(45 * 60 * 1000, db.getUserTotalTime(1));
            // Without force the allowance is reset once a day only.
            db.updataUsageTime(1, 60000);
            db.setNewDayUserlimits(1);
            // The 60 000 ms spent stays deducted: 2 700 000 - 60 000 = 2 640 000, which is 44
            // minutes.
            Assert.Equal(44 * 60 * 1000, db.getUserTotalTime(1));
        }

        [Fact]
        public void SpendingTimeBorrowsFromCouponsAndClearsWhenNoneLeft()
        {
            TestDataBase db = TestDataBase.Create();
            DataBase.t_UserData admin = db.getUserData(0);
            admin.LeftOverTime = 1000;
            admin.CupponTime = 0;
            admin.Credit = 1;

            // Of the 3000 ms spent, 1000 comes from the leftover. The other 2000 turns the one
            // credit into cupponValue ms of coupon time and is taken from it.
            db.updataUsageTime(0, 3000);
            Assert.Equal(0, admin.LeftOverTime);
            Assert.Equal(db.getcupponValue() - 2000, admin.CupponTime);
            Assert.Equal(0, admin.Credit);

            admin.CupponTime = 500;
            // 2000 ms against 500 of coupon time and no credit: every balance ends at zero and
            // none goes negative.
            db.updataUsageTime(0, 2000);
            Assert.Equal(0, admin.LeftOverTime);
            Assert.Equal(0, admin.CupponTime);
            Assert.Equal(0, admin.Credit);
        }

        [Fact]
        public void PedalCountsTurnIntoCoupons()
        {
            TestDataBase db = TestDataBase.Create();
            db.setPedalingPerCupon(0, 100);

            // 60 counts against 100 per coupon: no credit yet, 60 percent of the way.
            db.setCurrPadlingCnt(60);
            db.setCurrPadlingTime(0, db.getCurrPadlingCnt());
            Assert.Equal(0, db.getUserCredit(0));
            Assert.Equal(60.0, db.getCupponnGainPrecentage(0));

            // Only the growth of the sensor's counter counts; a counter that restarts adds nothing.
            db.setCurrPadlingCnt(110);
            // 110 reaches the 100 per coupon: one credit is given and the count starts again from
            // zero, without keeping the extra 10.
            db.setCurrPadlingTime(0, db.getCurrPadlingCnt());
            Assert.Equal(1, db.getUserCredit(0));
            Assert.Equal(0u, db.getCurrPadlingTime(0));
            db.setCurrPadlingCnt(5);
            Assert.Equal(0, db.getCurrPadlingCnt());
        }

        [Fact]
        public void NamePasswordAndEmailChecks()
        {
            DataBase db = new DataBase(DataBase.LangEnum.eEnglish);
            // Letters and digits pass; a space or an empty string fails.
            Assert.True(db.checkNameAndPass("Dana2", null, null, false));
            Assert.False(db.checkNameAndPass("Da na", null, null, false));
            Assert.False(db.checkNameAndPass("", null, null, false));
            Assert.True(db.checkEmail("dana@mail.example", null, null, false));
            Assert.False(db.checkEmail("dana.mail.example", null, null, false));
            Assert.False(db.checkEmail("", null, null, false));
        }

        [Fact]
        public void StrConvertSpellsHebrewInLatinLettersAndBack()
        {
            DataBase db = new DataBase(DataBase.LangEnum.eHebrew);
            // Converting twice gives the name back; a plain Latin name is left as it is.
            Assert.Equal("skle_heb", db.strConvert("שלמה"));
            Assert.Equal("שלמה", db.strConvert("skle_heb"));
            Assert.Equal("Dana", db.strConvert("Dana"));
        }
    }
}
