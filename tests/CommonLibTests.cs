/*
 * Each test builds its own database through Db.Create, seeds rows with Db.Insert, wraps the
 * DataLib in a bridge and compares what the bridge returns, sometimes also reading settings
 * straight from the tables. Nothing is shared between tests, so they can run in any order.
 * Failures inside a bridge are expected as the program's own Exception, holding the cause as
 * InnerException.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Bralerio.AppServices.IBridge.VMGold.MI;
using Bralerio.AppServices.MediatorBridge.VMGold.MI;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Xunit;

namespace Bralerio.AppServices.Tests
{
	// Company settings, licence data, backups, menus, imports and report schedules through
	// CommonLibBridge, and the bridges' error paths.
	public class CommonLibTests
	{
		[Fact]
		public void CompanyAndDisplay()
		{
			// Agency 1 is Beta and agency 2 is Alpha, so Alpha in row 0 means agencies are
			// expected in name order, not ID order.
			DataLib db = Db.Create().Insert("LETTER_HEAD(COMP_NAME, CITY)", "Sunrise", "Pune").Insert("THEMES(THEM_NAME)", "Blue")
				.Insert("AGENCIES(AGEN_ID, AGEN_NAME)", 1, "Beta", 2, "Alpha");
			ICommonLibBridge bridge = new CommonLibBridge(db);
			Assert.Equal("Pune", bridge.GetLetterHead().Rows[0]["CITY"]);
			Assert.Equal("Sunrise", bridge.GetCompanyName());
			Assert.Equal(Environment.MachineName, bridge.GetServerHostName().Rows[0]["HOST_NAME"]);
			Assert.Equal("Blue", bridge.GetTheme().Tables["THEME"].Rows[0]["THEM_NAME"]);
			Assert.Equal("Alpha", bridge.GetAgencyData().Rows[0]["AGEN_NAME"]);
		}

		[Fact]
		public void SchemesChecksumAndCustomerInfo()
		{
			DataLib db = Db.Create().Insert("LETTER_HEAD(COMP_NAME)", "Sunrise").Insert("LICENCES(APPL_NAME, LICE_KEY, SERI_CODE)", "Licensed", "K-1", "S-1");
			ICommonLibBridge bridge = new CommonLibBridge(db);
			bridge.SaveSchemeData("Gold", "plan", LicenseType.Demo);
			DataRow scheme = bridge.GetSchemeData("Gold");
			Assert.Equal("plan", bridge.GetSchemeData(Convert.ToInt32(scheme["SCHE_ID"]))["OTHE_INFO"]);
			// Saving a scheme is expected to store a checksum. It matches the current checksum
			// right after the save and stops matching once OTHE_INFO is edited outside the bridge.
			Assert.Equal(bridge.GetCurrentCheckSum(), bridge.GetCheckSumData());
			db.ExecuteNonQuery("UPDATE SCHEMES SET OTHE_INFO = @p0", "changed");
			Assert.NotEqual(bridge.GetCurrentCheckSum(), bridge.GetCheckSumData());

			// The enum name is matched against APPL_NAME, and the key comes back before the serial
			// code.
			Assert.Equal(new[] { "K-1", "S-1" }, bridge.GetLicenceKeySerialCode(LicenseType.Licensed));
			using (Aes aes = Aes.Create())
			{
				// The customer info is expected as Base64 of AES in ECB mode with PKCS7 padding,
				// keyed by the MD5 hash of the passphrase, over the company name, serial and key
				// joined by bars.
				aes.Key = MD5.HashData(Encoding.UTF8.GetBytes("secret"));
				byte[] info = aes.DecryptEcb(Convert.FromBase64String(bridge.GetCustomerInfo("secret", "S-1", "K-1")), PaddingMode.PKCS7);
				Assert.Equal("Sunrise|S-1|K-1", Encoding.UTF8.GetString(info));
			}
		}

		[Fact]
		public void DemoLimitHoldsUntilALicensedSchemeIsSaved()
		{
			DataLib db = Db.Create();
			ICommonLibBridge bridge = new CommonLibBridge(db);
			// Ten members stay within the demo limit and the eleventh passes it; a saved Licensed
			// scheme then lifts the limit.
			for (int member = 1; member <= 10; member++)
			{
				db.Insert("MEMBERS(MEMB_ID)", member);
			}
			Assert.False(bridge.IsDemoOverFlow());
			db.Insert("MEMBERS(MEMB_ID)", 11);
			Assert.True(bridge.IsDemoOverFlow());
			bridge.SaveSchemeData("Gold", "", LicenseType.Licensed);
			Assert.False(bridge.IsDemoOverFlow());
		}

		[Fact]
		public void DatabaseVersion()
		{
			ICommonLibBridge bridge = new CommonLibBridge(Db.Create());
			// A fresh schema holds version 1.0.0, so asking for at least 1.0.0 returns that row
			// and asking for 2.0.0 returns none.
			Assert.Equal(new object[] { 1L, 0L, 0L }, bridge.GetCurrentDBVersion().Rows[0].ItemArray);
			Assert.Equal(1L, bridge.GetMinDBVersion(1, 0, 0).Rows[0]["DB_MAJO"]);
			Assert.Empty(bridge.GetMinDBVersion(2, 0, 0).Rows);
		}

		[Fact]
		public void NewIDsLiveInTheCallersTransaction()
		{
			DataLib db = Db.Create().Insert("FUNDS(FUND_ID)", 5);
			ICommonLibBridge bridge = new CommonLibBridge(db);
			using (IDbConnection conn = db.GetConnection())
			{
				// IDs come from the caller's transaction. GetNewID counts 1, then 2.
				// GetMasterNewID gives the column maximum plus one, so 5 becomes 6 and an empty
				// table gives 1. The rollback resets the counter to 1.
				IDbTransaction transaction = conn.BeginTransaction();
				Assert.Equal(1, bridge.GetNewID(transaction));
				Assert.Equal(2, bridge.GetNewID(transaction));
				Assert.Equal(6, bridge.GetMasterNewID("FUNDS", "FUND_ID", transaction));
				Assert.Equal(1, bridge.GetMasterNewID("AGENCIES", "AGEN_ID", transaction));
				transaction.Rollback();
				transaction = conn.BeginTransaction();
				Assert.Equal(1, bridge.GetNewID(transaction));
				transaction.Commit();
			}
		}

		[Fact]
		public void Backup()
		{
			string folder = Path.Combine(Path.GetTempPath(), "backup_" + Guid.NewGuid().ToString("N"));
			DataLib db = Db.Create().Insert("LETTER_HEAD(COMP_NAME)", "Sunrise");
			ICommonLibBridge bridge = new CommonLibBridge(db);
			// With no backup path set, no backup is taken.
			Assert.False(bridge.TakeDataBackup());
			db.ExecuteNonQuery("UPDATE APP_SETTINGS SET SETT_VALUE = @p0 WHERE SETT_NAME = 'BACKUP_PATH'", folder);
			Assert.Equal(folder, bridge.GetBackupPath());
			Assert.Equal(7, bridge.GetBackupNoOfDays());
			// The folder is new, so the backup is expected to create it and leave one file that
			// opens as a database.
			Assert.True(bridge.TakeDataBackup());
			string backup = Assert.Single(Directory.GetFiles(folder, "Backup_*.db"));
			Assert.Equal("Sunrise", new CommonLibBridge(new DataLib("Data Source=" + backup)).GetCompanyName());
		}

		[Fact]
		public void MenusAndOptions()
		{
			// Type 2 owns FUNC_IDs 5 and 3, listed in ascending order as "3,5"; an unknown type
			// gives an empty string.
			DataLib db = Db.Create().Insert("FLASH_FILES(FUNC_ID, MI_APPL_TYPE_ID)", 5, 2, 3, 2, 4, 1);
			ICommonLibBridge bridge = new CommonLibBridge(db);
			// The combined call sets both settings to "1"; each single call below then resets its
			// own setting to "0".
			Assert.True(bridge.HideSMSAndPortfolioMenu(true));
			Assert.Equal(new[] { "1", "1" }, new[] { db.Setting("HIDE_SMS_MENU"), db.Setting("HIDE_PORTFOLIO_MENU") });
			Assert.True(bridge.HideSMSMenu(false));
			bridge.HidePortFolioMenu(false);
			bridge.ShowHideCustomerLoginMenu(false);
			Assert.Equal(new[] { "0", "0", "0" }, new[] { db.Setting("HIDE_SMS_MENU"), db.Setting("HIDE_PORTFOLIO_MENU"), db.Setting("SHOW_CUSTOMER_LOGIN_MENU") });
			Assert.False(bridge.IsVmproInstalled());
			Assert.True(bridge.ClearDEForm());
			Assert.Equal("3,5", bridge.GetFlashFilesString(2));
			Assert.Equal("", bridge.GetFlashFilesString(9));
		}

		[Fact]
		public void ImportsAndReportSchedules()
		{
			DataLib db = Db.Create().Insert("MASTER_STRUCTURES(STRU_ID)", 1).Insert("REPORT_SCHEDULES(SCHE_CONF_ID, INTI)", 1, 1, 2, 0);
			ICommonLibBridge bridge = new CommonLibBridge(db);
			Assert.True(bridge.UpdateLastImportDate(1, new DateTime(2026, 3, 4)));
			// The date is stored as yyyy-MM-dd text.
			Assert.Equal("2026-03-04", db.ExecuteScalar("SELECT LAST_IMPO_DATE FROM MASTER_STRUCTURES"));
			Assert.True(bridge.IsReportScheduleIntimation(1));
			Assert.False(bridge.IsReportScheduleIntimation(2));
			Assert.True(bridge.SaveTempScheduleConfig("daily", 2));
			Assert.Equal("daily", db.ExecuteScalar("SELECT TEMP_SCHE_CONF FROM REPORT_SCHEDULES WHERE SCHE_CONF_ID = 2"));
		}

		[Fact]
		public void IdsAndCodesThatDoNotExist()
		{
			ICommonLibBridge bridge = new CommonLibBridge(Db.Create());
			// Missing keys give neutral values, not errors: an empty string, null, an empty array
			// or false.
			Assert.Equal("", bridge.GetCompanyName());
			Assert.Null(bridge.GetSchemeData(99));
			Assert.Null(bridge.GetSchemeData("none"));
			Assert.Empty(bridge.GetLicenceKeySerialCode("none"));
			Assert.False(bridge.UpdateLastImportDate(99, DateTime.Today));
			Assert.False(bridge.IsReportScheduleIntimation(99));
			Assert.False(bridge.SaveTempScheduleConfig("daily", 99));
		}

		[Fact]
		public void ErrorsComeBackAsTheProgramsException()
		{
			Bralerio.AppServices.Exception.Exception error = Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => new CommonLibBridge(null).GetLetterHead());
			Assert.IsType<ArgumentNullException>(error.InnerException);
			Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => new ULIPCalculatorBridge(null).GetFundPerformance(1, 12));

			DataLib db = Db.Create();
			using (IDbConnection conn = db.GetConnection())
			{
				IDbTransaction transaction = conn.BeginTransaction();
				error = Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => new CommonLibBridge(db).GetMasterNewID("NO_TABLE", "ID", transaction));
				// The message names the failing business-logic method and carries the database's
				// own error text.
				Assert.StartsWith("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MF.CommonLibBL.GetMasterNewID()", error.Message);
				Assert.Contains("no such table", error.Message);
			}
		}
	}
}
