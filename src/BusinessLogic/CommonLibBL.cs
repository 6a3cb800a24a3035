/*
 * Answers application queries through one DataLib: settings, licence and scheme rows, NAVs,
 * policies, groups, LIC benefits and XIRR returns. Settings are name/value rows in APP_SETTINGS,
 * read by GetSetting and written by SetSetting, which only updates existing rows. Scalar turns a
 * missing row or NULL into the caller's default. For returns, the public GetXIRR overloads build a
 * policy filter, the private GetXIRR gathers dated cash flows, and XIRR solves for the rate. The
 * LIC queries first copy member IDs into a temp table and query it on the same connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MI;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MI
{
	/// <summary>
	/// Business logic behind CommonLibBridge: settings, licence data, NAVs, policies, groups,
	/// LIC benefits and XIRR returns.
	/// </summary>
	public class CommonLibBL
	{
		/// <summary>
		/// A Demo licence may hold no more members than this.
		/// </summary>
		private const int DemoMemberLimit = 10;
		/// <summary>
		/// Each call opens and closes its own connection through this, except where a connection or
		/// transaction is handed in.
		/// </summary>
		private DataLib dataLib;

		public CommonLibBL(DataLib dataLib)
		{
			if (dataLib == null)
			{
				throw new ArgumentNullException("dataLib");
			}
			this.dataLib = dataLib;
		}

		public DataTable GetLetterHead()
		{
			return dataLib.GetDataTable("SELECT * FROM LETTER_HEAD");
		}

		public string GetCompanyName()
		{
			// An empty LETTER_HEAD gives an empty string rather than null.
			return Scalar("", "SELECT COMP_NAME FROM LETTER_HEAD LIMIT 1");
		}

		public DataTable GetServerHostName()
		{
			// SQLite keeps the database on this machine.
			DataTable table = new DataTable();
			table.Columns.Add("HOST_NAME");
			table.Rows.Add(Environment.MachineName);
			return table;
		}

		public DataSet GetTheme()
		{
			DataTable table = dataLib.GetDataTable("SELECT * FROM THEMES");
			table.TableName = "THEME";
			DataSet theme = new DataSet();
			theme.Tables.Add(table);
			return theme;
		}

		public DataTable GetAgencyData()
		{
			return dataLib.GetDataTable("SELECT * FROM AGENCIES ORDER BY AGEN_NAME");
		}

		public void SaveSchemeData(string scheInfo, string otheInfo, LicenseType licenseType)
		{
			dataLib.ExecuteNonQuery("INSERT INTO SCHEMES(SCHE_INFO, OTHE_INFO, LICE_TYPE) VALUES (@p0, @p1, @p2)", scheInfo, otheInfo, (int)licenseType);
			// The checksum is recomputed over every scheme after the insert, so the stored
			// CHECKSUM matches GetCurrentCheckSum until SCHEMES changes again. The write lands
			// only if a CHECKSUM setting row already exists.
			SetSetting("CHECKSUM", GetCurrentCheckSum());
		}

		public DataRow GetSchemeData(int schemeId)
		{
			return FirstRow(dataLib.GetDataTable("SELECT * FROM SCHEMES WHERE SCHE_ID = @p0", schemeId));
		}

		public DataRow GetSchemeData(string scheInfo)
		{
			return FirstRow(dataLib.GetDataTable("SELECT * FROM SCHEMES WHERE SCHE_INFO = @p0", scheInfo));
		}

		public string GetCurrentCheckSum()
		{
			DataTable schemes = dataLib.GetDataTable("SELECT SCHE_ID, SCHE_INFO, OTHE_INFO, LICE_TYPE FROM SCHEMES ORDER BY SCHE_ID");
			// Fields are joined by '|' and rows by newlines, ordered by SCHE_ID so that equal
			// contents give equal text. For example, two schemes give "1|a|b|0\n2|c|d|1"; the hash
			// comes back as upper-case hex.
			string text = string.Join("\n", schemes.Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray)));
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
		}

		public string GetCheckSumData()
		{
			return GetSetting("CHECKSUM");
		}

		public string GetCustomerInfo(string encryptkeyForCustomerInfo, string serialCode, string licenceKey)
		{
			using (Aes aes = Aes.Create())
			{
				// The 16-byte MD5 digest of the passphrase is the AES key, so this is AES-128. ECB
				// takes no IV, so equal input under the same passphrase gives equal output.
				aes.Key = MD5.HashData(Encoding.UTF8.GetBytes(encryptkeyForCustomerInfo));
				// The plain text is the company name, the serial code and the licence key,
				// separated by '|'.
				byte[] info = Encoding.UTF8.GetBytes(GetCompanyName() + "|" + serialCode + "|" + licenceKey);
				return Convert.ToBase64String(aes.EncryptEcb(info, PaddingMode.PKCS7));
			}
		}

		public string[] GetLicenceKeySerialCode(object licenceApplication)
		{
			// The application is matched by its ToString text, so a null argument throws
			// NullReferenceException. An empty array means no row; otherwise element 0 is the key
			// and element 1 the serial code.
			DataRow licence = FirstRow(dataLib.GetDataTable("SELECT LICE_KEY, SERI_CODE FROM LICENCES WHERE APPL_NAME = @p0", licenceApplication.ToString()));
			return licence == null ? new string[0] : new string[] { licence["LICE_KEY"].ToString(), licence["SERI_CODE"].ToString() };
		}

		public bool IsDemoOverFlow()
		{
			// The most recent scheme decides the licence type; with no scheme the database counts
			// as Demo.
			LicenseType licenseType = (LicenseType)Scalar((int)LicenseType.Demo, "SELECT LICE_TYPE FROM SCHEMES ORDER BY SCHE_ID DESC LIMIT 1");
			// Only a Demo licence can overflow: 10 members gives false, 11 gives true.
			return licenseType == LicenseType.Demo && Scalar(0, "SELECT COUNT(*) FROM MEMBERS") > DemoMemberLimit;
		}

		public DataTable GetCurrentDBVersion()
		{
			return dataLib.GetDataTable("SELECT * FROM DB_VERSION");
		}

		public DataTable GetMinDBVersion(byte applMajorVer, byte applMinorVer, byte applBuildVersion)
		{
			return dataLib.GetDataTable("SELECT * FROM APPL_DB_VERSIONS WHERE APPL_MAJO = @p0 AND APPL_MINO = @p1 AND APPL_BUIL = @p2", applMajorVer, applMinorVer, applBuildVersion);
		}

		public int GetNewID(IDbTransaction transaction)
		{
			// The increment and the read happen in one UPDATE ... RETURNING statement on the
			// caller's transaction. With no ID_GENERATOR row, ExecuteScalar returns null and
			// Convert.ToInt32 gives 0.
			return Convert.ToInt32(dataLib.ExecuteScalar(transaction, "UPDATE ID_GENERATOR SET LAST_ID = LAST_ID + 1 RETURNING LAST_ID"));
		}

		public int GetMasterNewID(string tableName, string columName, IDbTransaction transaction)
		{
			// Table and column names are spliced into the text because parameters can't stand for
			// identifiers. An empty table gives 0 + 1 = 1.
			return Convert.ToInt32(dataLib.ExecuteScalar(transaction, "SELECT IFNULL(MAX(" + columName + "), 0) + 1 FROM " + tableName));
		}

		public string GetBackupPath()
		{
			return GetSetting("BACKUP_PATH");
		}

		public byte GetBackupNoOfDays()
		{
			// A missing setting makes Convert.ToByte throw FormatException.
			return Convert.ToByte(GetSetting("BACKUP_NO_OF_DAYS"));
		}

		public bool TakeDataBackup()
		{
			string backupPath = GetBackupPath();
			// With no configured path, no backup is taken and false is returned.
			if (backupPath.Length == 0)
			{
				return false;
			}
			Directory.CreateDirectory(backupPath);
			// VACUUM INTO writes a full copy of the live database to a file stamped with local
			// time to the second.
			dataLib.ExecuteNonQuery("VACUUM INTO @p0", Path.Combine(backupPath, "Backup_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".db"));
			return true;
		}

		public bool HideSMSMenu(bool hide)
		{
			return SetSetting("HIDE_SMS_MENU", hide ? "1" : "0");
		}

		public bool HidePortFolioMenu(bool hide)
		{
			return SetSetting("HIDE_PORTFOLIO_MENU", hide ? "1" : "0");
		}

		public bool HideSMSAndPortfolioMenu(bool hide)
		{
			// The non-short-circuit & writes both settings even when the first finds no row. The
			// result is true only if both rows were found.
			return HideSMSMenu(hide) & HidePortFolioMenu(hide);
		}

		public void ShowHideCustomerLoginMenu(bool showCustomerLogin)
		{
			SetSetting("SHOW_CUSTOMER_LOGIN_MENU", showCustomerLogin ? "1" : "0");
		}

		public bool IsVmproInstalled()
		{
			// Only the exact text "1" counts; a missing setting reads as false.
			return GetSetting("VMPRO_INSTALLED") == "1";
		}

		public bool ClearDEForm()
		{
			return GetSetting("CLEAR_DE_FORM") == "1";
		}

		public string GetFlashFilesString(int miApplTypeID)
		{
			DataTable flashFiles = dataLib.GetDataTable("SELECT FUNC_ID FROM FLASH_FILES WHERE MI_APPL_TYPE_ID = @p0 ORDER BY FUNC_ID", miApplTypeID);
			// IDs come back ascending and comma-separated, e.g. "3,5,8".
			return string.Join(",", flashFiles.Rows.Cast<DataRow>().Select(row => row[0]));
		}

		public bool UpdateLastImportDate(int structureID, DateTime lastImportDate)
		{
			// DataLib stores the date as yyyy-MM-dd text, so the time of day is dropped. True
			// means a structure row matched.
			return dataLib.ExecuteNonQuery("UPDATE MASTER_STRUCTURES SET LAST_IMPO_DATE = @p0 WHERE STRU_ID = @p1", lastImportDate, structureID) > 0;
		}

		public bool IsReportScheduleIntimation(int scheduleConfID)
		{
			return Scalar(0, "SELECT INTI FROM REPORT_SCHEDULES WHERE SCHE_CONF_ID = @p0", scheduleConfID) == 1;
		}

		public bool SaveTempScheduleConfig(string tempScheduleConfig, int scheduleId)
		{
			return dataLib.ExecuteNonQuery("UPDATE REPORT_SCHEDULES SET TEMP_SCHE_CONF = @p0 WHERE SCHE_CONF_ID = @p1", tempScheduleConfig, scheduleId) > 0;
		}

		public double GetNAV(int fundID, DateTime transactionDate, double NAV)
		{
			// Returns the latest NAV dated on or before the date, or the NAV argument if there is
			// none. For example, fund 1 on 2025-06-30 gets the 2025-01-01 value; yyyy-MM-dd text
			// sorts in date order, so the text comparison works.
			return Scalar(NAV, "SELECT NAV FROM NAVS WHERE FUND_ID = @p0 AND NAV_DATE <= @p1 ORDER BY NAV_DATE DESC LIMIT 1", fundID, transactionDate);
		}

		public DataTable GetNAVTickerData(object userID)
		{
			// Each ticker fund is joined only to its newest NAV row; a fund with no NAVs drops
			// out.
			return dataLib.GetDataTable("SELECT F.FUND_NAME, N.NAV, N.NAV_DATE FROM NAV_TICKERS T JOIN FUNDS F ON F.FUND_ID = T.FUND_ID"
				+ " JOIN NAVS N ON N.FUND_ID = T.FUND_ID AND N.NAV_DATE = (SELECT MAX(NAV_DATE) FROM NAVS WHERE FUND_ID = T.FUND_ID)"
				+ " WHERE T.USER_ID = @p0 ORDER BY F.FUND_NAME", userID);
		}

		public string GetNavTicker(object userID)
		{
			// Entries read like "Equity Growth : 23.5000", with four decimals in the current
			// culture, separated by " | ".
			return string.Join(" | ", GetNAVTickerData(userID).Rows.Cast<DataRow>().Select(row => row["FUND_NAME"] + " : " + Convert.ToDouble(row["NAV"]).ToString("0.0000")));
		}

		public DateTime GetLastNAVDate()
		{
			return GetMaxNAVDate("NAV_DATE");
		}

		public DateTime GetLastUpdatedNAVDate()
		{
			return GetMaxNAVDate("UPDA_DATE");
		}

		public bool IsJointLifeAvailable(int productID)
		{
			return Scalar(0, "SELECT JOIN_LIFE FROM PRODUCTS WHERE PROD_ID = @p0", productID) == 1;
		}

		public DataTable GetProductCategory(int productId)
		{
			return dataLib.GetDataTable("SELECT C.CATE_ID, C.CATE_NAME FROM PRODUCTS P JOIN PRODUCT_CATEGORIES C ON C.CATE_ID = P.CATE_ID WHERE P.PROD_ID = @p0", productId);
		}

		public int GetPolicyKey(int insurerID, string policyNo)
		{
			return Scalar(0, "SELECT POLI_KEY FROM POLICIES WHERE INSU_ID = @p0 AND POLI_NO = @p1", insurerID, policyNo);
		}

		public bool IsPoliExistForInsu(int InsuID)
		{
			return Scalar(0, "SELECT COUNT(*) FROM POLICIES WHERE INSU_ID = @p0", InsuID) > 0;
		}

		public bool IsPoliExistForInsu(string policyNo, int insuID)
		{
			return Scalar(0, "SELECT COUNT(*) FROM POLICIES WHERE POLI_NO = @p0 AND INSU_ID = @p1", policyNo, insuID) > 0;
		}

		public bool IsPremDepoOrRecordUpdated(int PoliKey)
		{
			// Counts from both tables are added in one query, so one deposit or one cash out is
			// enough for true.
			return Scalar(0, "SELECT (SELECT COUNT(*) FROM PREM_DEPOS WHERE POLI_KEY = @p0) + (SELECT COUNT(*) FROM CASH_OUTS WHERE POLI_KEY = @p0)", PoliKey) > 0;
		}

		public object GetPolicyLastPremDepoDueDate(int PoliKey)
		{
			object dueDate = dataLib.ExecuteScalar("SELECT MAX(DUE_DATE) FROM PREM_DEPOS WHERE POLI_KEY = @p0", PoliKey);
			// DBNull when the policy has no deposits; otherwise DUE_DATE must be yyyy-MM-dd text
			// or ToDate throws.
			return dueDate is DBNull ? DBNull.Value : DataLib.ToDate(dueDate);
		}

		public int IsPremDepoEntryExist(DataRow masterRow)
		{
			// Returns the number of deposits matching the row's policy key and due date, not a
			// flag; masterRow must carry both columns.
			return Scalar(0, "SELECT COUNT(*) FROM PREM_DEPOS WHERE POLI_KEY = @p0 AND DUE_DATE = @p1", masterRow["POLI_KEY"], masterRow["DUE_DATE"]);
		}

		public bool IsCommissionRateExist(DataRow masterRow)
		{
			return Scalar(0, "SELECT COUNT(*) FROM COMMISSION_RATES WHERE AGEN_ID = @p0 AND INSU_ID = @p1 AND PROD_TYPE = @p2",
				masterRow["AGEN_ID"], masterRow["INSU_ID"], masterRow["PROD_TYPE"]) > 0;
		}

		public int GetCommBillId(string billCode, int agenID)
		{
			return Scalar(0, "SELECT BILL_ID FROM COMM_BILLS WHERE BILL_CODE = @p0 AND AGEN_ID = @p1", billCode, agenID);
		}

		public DataTable GetGroupMembersTable(DataView dvGroups, DataView dvMembers)
		{
			// Clone keeps the two group columns and drops the rows; the member columns copy their
			// types from the members view.
			DataTable groupMembers = dvGroups.ToTable(false, "GROU_ID", "GROU_NAME").Clone();
			groupMembers.Columns.Add("MEMB_ID", dvMembers.Table.Columns["MEMB_ID"].DataType);
			groupMembers.Columns.Add("MEMB_NAME", dvMembers.Table.Columns["MEMB_NAME"].DataType);
			foreach (DataRowView group in dvGroups)
			{
				foreach (DataRowView member in dvMembers)
				{
					// IDs are compared as text, so an int in one view matches a long in the other.
					// The output follows group order, then member order within each group.
					if (member["GROU_ID"].ToString() == group["GROU_ID"].ToString())
					{
						groupMembers.Rows.Add(group["GROU_ID"], group["GROU_NAME"], member["MEMB_ID"], member["MEMB_NAME"]);
					}
				}
			}
			return groupMembers;
		}

		public int GetHeadMembId(string groupCode)
		{
			return Scalar(0, "SELECT HEAD_MEMB_ID FROM GROUPS WHERE GROU_CODE = @p0", groupCode);
		}

		public string GetGroupName(string groupCode)
		{
			return Scalar("", "SELECT GROU_NAME FROM GROUPS WHERE GROU_CODE = @p0", groupCode);
		}

		public DataRow GetCustomerAddressing(int membID)
		{
			return FirstRow(dataLib.GetDataTable("SELECT SALU, MEMB_NAME, ADDR, CITY FROM MEMBERS WHERE MEMB_ID = @p0", membID));
		}

		public string CreateTempTable(IDbConnection conn, string tableName, DataView viewID, string[] columnName)
		{
			// A temp table exists only on the connection that made it, so later queries must run
			// on the same conn. Dropping it first lets the name be reused there.
			dataLib.ExecuteNonQuery(conn, "DROP TABLE IF EXISTS temp." + tableName + "; CREATE TEMP TABLE " + tableName + "(" + string.Join(", ", columnName) + ")");
			// One positional placeholder per column, e.g. {"MEMB_ID"} gives "VALUES (@p0)".
			string insert = "INSERT INTO temp." + tableName + " VALUES (" + string.Join(", ", columnName.Select((column, i) => "@p" + i)) + ")";
			foreach (DataRowView row in viewID)
			{
				dataLib.ExecuteNonQuery(conn, insert, columnName.Select(column => row[column]).ToArray());
			}
			return tableName;
		}

		public DataTable GetMembLICPolicies(DataTable dtMembers)
		{
			return GetLICPolicies(dtMembers, "", "", "SELECT P.POLI_KEY, P.POLI_NO, P.MEMB_ID, M.MEMB_NAME, R.PROD_NAME, P.SUM_ASSU, P.COMM_DATE, P.MATU_DATE FROM POLICIES P", "");
		}

		public DataTable GetLICMaturityBeneficiaryMembers(DateTime startDate, DateTime endDate, string strVMProAgency, string poliStatCode, DataTable dtMembers)
		{
			return GetLICPolicies(dtMembers, strVMProAgency, poliStatCode, "SELECT DISTINCT P.MEMB_ID, M.MEMB_NAME FROM POLICIES P",
				" AND P.MATU_DATE BETWEEN @p2 AND @p3", startDate, endDate);
		}

		public DataTable GetLICSurvivalBenefits(DateTime startDate, DateTime endDate, string strVMProAgency, string poliStatCode, DataTable dtMembers, DataTable dtMatuBeneMemb)
		{
			// SQLite's date() puts the due date POLI_YEAR years after commencement, e.g.
			// 2020-03-15 plus 5 is 2025-03-15. The amount is SB_PERC percent of sum assured, so
			// 200000 at 15 gives 30000.
			const string dueDate = "date(P.COMM_DATE, '+' || S.POLI_YEAR || ' years')";
			DataTable benefits = GetLICPolicies(dtMembers, strVMProAgency, poliStatCode,
				"SELECT P.MEMB_ID, M.MEMB_NAME, P.POLI_NO, " + dueDate + " AS DUE_DATE, ROUND(P.SUM_ASSU * S.SB_PERC / 100, 2) AS AMOUNT"
				+ " FROM SURVIVAL_BENEFITS S JOIN POLICIES P ON P.PROD_ID = S.PROD_ID", " AND " + dueDate + " BETWEEN @p2 AND @p3", startDate, endDate);
			foreach (DataRow benefit in benefits.Rows)
			{
				// Members not yet in dtMatuBeneMemb are appended to the caller's table by
				// position, so its first two columns must be the member ID and name. MEMB_NAME is
				// removed afterwards.
				if (!dtMatuBeneMemb.Rows.Cast<DataRow>().Any(member => member["MEMB_ID"].ToString() == benefit["MEMB_ID"].ToString()))
				{
					dtMatuBeneMemb.Rows.Add(benefit["MEMB_ID"], benefit["MEMB_NAME"]);
				}
			}
			benefits.Columns.Remove("MEMB_NAME");
			return benefits;
		}

		public double GetXIRR(int insuID, int poliKey, int fundID, double marketValue, bool showVMProData)
		{
			return GetXIRR(insuID, poliKey, fundID, marketValue, showVMProData, DateTime.Today);
		}

		public double GetXIRR(int insuID, int poliKey, int fundID, double marketValue, bool showVMProData, DateTime tillDate)
		{
			// A fundID of zero or less turns the fund filter off.
			return GetXIRR("POLI_KEY IN (SELECT POLI_KEY FROM POLICIES WHERE INSU_ID = @p0 AND POLI_KEY = @p1) AND (@p2 <= 0 OR FUND_ID = @p2)",
				insuID, poliKey, fundID, marketValue, showVMProData, tillDate);
		}

		public double GetXIRR(int groupMemberID, double marketValue, XIRRType isGroupMemeberXIRR, bool showVMProData)
		{
			return GetXIRR(groupMemberID, marketValue, isGroupMemeberXIRR, showVMProData, DateTime.Today);
		}

		public double GetXIRR(int groupMemberID, double marketValue, XIRRType isGroupMemeberXIRR, bool showVMProData, DateTime tillDate)
		{
			// For Group the ID names a group and its members are looked up; for any other type the
			// ID is a single member. poliKey and fundID are passed as 0 because this filter never
			// reads them.
			string members = isGroupMemeberXIRR == XIRRType.Group ? "SELECT MEMB_ID FROM MEMBERS WHERE GROU_ID = @p0" : "@p0";
			return GetXIRR("POLI_KEY IN (SELECT POLI_KEY FROM POLICIES WHERE MEMB_ID IN (" + members + "))", groupMemberID, 0, 0, marketValue, showVMProData, tillDate);
		}

		public DataTable GetCashOutTillDate(long poliKey, bool isVMProPolicy, DateTime tillDate)
		{
			// The bool binds as an integer, so VMPR_DATA must be stored as 0 or 1 to match.
			return dataLib.GetDataTable("SELECT CASH_DATE, AMOUNT FROM CASH_OUTS WHERE POLI_KEY = @p0 AND VMPR_DATA = @p1 AND CASH_DATE <= @p2 ORDER BY CASH_DATE", poliKey, isVMProPolicy, tillDate);
		}

		/// <summary>
		/// Premium deposits go out and cash outs come in on or before tillDate, then the market
		/// value comes in on tillDate. The filter names the policies by @p0 to @p2.
		/// </summary>
		private double GetXIRR(string policyFilter, int id, int poliKey, int fundID, double marketValue, bool showVMProData, DateTime tillDate)
		{
			// With showVMProData true every row counts; with false only rows with VMPR_DATA 0
			// count.
			string vmproFilter = " AND (@p4 OR VMPR_DATA = 0)";
			// Deposits are negated so money paid in is negative and cash outs positive; UNION ALL
			// keeps identical rows.
			DataTable flows = dataLib.GetDataTable("SELECT DEPO_DATE, -AMOUNT FROM PREM_DEPOS WHERE " + policyFilter + " AND DEPO_DATE <= @p3" + vmproFilter
				+ " UNION ALL SELECT CASH_DATE, AMOUNT FROM CASH_OUTS WHERE " + policyFilter + " AND CASH_DATE <= @p3" + vmproFilter,
				id, poliKey, fundID, tillDate, showVMProData);
			List<KeyValuePair<DateTime, double>> cashFlows = flows.Rows.Cast<DataRow>()
				.Select(row => new KeyValuePair<DateTime, double>(DataLib.ToDate(row[0]), Convert.ToDouble(row[1]))).ToList();
			// The market value is a final inflow on tillDate. A policy with no other flows
			// therefore gives a single entry, and XIRR returns 0.
			cashFlows.Add(new KeyValuePair<DateTime, double>(tillDate.Date, marketValue));
			return XIRR(cashFlows);
		}

		/// <summary>
		/// The annual rate that brings the flows to a present value of zero, by Newton's method
		/// from 0.1, in percent; 0 where there are not two flows or no root is found.
		/// </summary>
		private static double XIRR(List<KeyValuePair<DateTime, double>> cashFlows)
		{
			if (cashFlows.Count < 2)
			{
				return 0;
			}
			// Time is counted in 365-day years from the earliest flow, whatever order the list is
			// in.
			DateTime firstDate = cashFlows.Min(flow => flow.Key);
			double rate = 0.1;
			for (int iteration = 0; iteration < 100; iteration++)
			{
				double value = 0, derivative = 0;
				foreach (KeyValuePair<DateTime, double> flow in cashFlows)
				{
					double years = (flow.Key - firstDate).TotalDays / 365;
					// value is the present value at rate, and derivative is its slope, which the
					// Newton step divides by.
					value += flow.Value / Math.Pow(1 + rate, years);
					derivative -= years * flow.Value / Math.Pow(1 + rate, years + 1);
				}
				// Example: -100 now and +110 after 365 days settle on 0.1, which is returned as
				// 10.
				double next = rate - value / derivative;
				// A zero derivative, an overflow or a rate at or below -100 % ends the search with
				// 0, as does failing to converge within 100 steps.
				if (double.IsNaN(next) || double.IsInfinity(next) || next <= -1)
				{
					return 0;
				}
				// Successive rates closer than 1e-9 count as converged.
				if (Math.Abs(next - rate) < 1e-9)
				{
					return Math.Round(next * 100, 2);
				}
				rate = next;
			}
			return 0;
		}

		/// <summary>
		/// The LIC policies of the members in dtMembers, with the status and agency filters where
		/// given. The select names the policies P; the condition may use @p2 and @p3.
		/// </summary>
		private DataTable GetLICPolicies(DataTable dtMembers, string strVMProAgency, string poliStatCode, string select, string condition, params object[] dates)
		{
			// The temp table and the query share this connection so the query can see the table;
			// disposing the connection drops it.
			using (IDbConnection conn = dataLib.GetConnection())
			{
				string members = CreateTempTable(conn, "LIC_MEMBERS", dtMembers.DefaultView, new string[] { "MEMB_ID" });
				// @p0 is the status and @p1 the agency; a null or empty value turns its filter
				// off. The LEFT JOIN keeps policies with no agency while no agency filter is set.
				return dataLib.GetDataTable(conn, select + " JOIN INSURERS I ON I.INSU_ID = P.INSU_ID JOIN MEMBERS M ON M.MEMB_ID = P.MEMB_ID"
					+ " JOIN PRODUCTS R ON R.PROD_ID = P.PROD_ID LEFT JOIN AGENCIES A ON A.AGEN_ID = P.AGEN_ID"
					+ " WHERE I.INSU_CODE = 'LIC' AND P.MEMB_ID IN (SELECT MEMB_ID FROM temp." + members + ")"
					+ " AND (IFNULL(@p0, '') = '' OR P.POLI_STAT_CODE = @p0) AND (IFNULL(@p1, '') = '' OR A.AGEN_CODE = @p1)" + condition,
					new object[] { poliStatCode, strVMProAgency }.Concat(dates).ToArray());
			}
		}

		private DateTime GetMaxNAVDate(string column)
		{
			object maxDate = dataLib.ExecuteScalar("SELECT MAX(" + column + ") FROM NAVS");
			// An empty NAVS table gives DateTime.MinValue.
			return maxDate is DBNull ? DateTime.MinValue : DataLib.ToDate(maxDate);
		}

		private string GetSetting(string name)
		{
			return Scalar("", "SELECT SETT_VALUE FROM APP_SETTINGS WHERE SETT_NAME = @p0", name);
		}

		private bool SetSetting(string name, string value)
		{
			// Only existing names are updated; an unknown name adds no row and gives false.
			return dataLib.ExecuteNonQuery("UPDATE APP_SETTINGS SET SETT_VALUE = @p0 WHERE SETT_NAME = @p1", value, name) > 0;
		}

		/// <summary>
		/// The first value of the query's first row, or notFound where there is none.
		/// </summary>
		private T Scalar<T>(T notFound, string sql, params object[] values)
		{
			object value = dataLib.ExecuteScalar(sql, values);
			// Convert.ChangeType turns SQLite's 64-bit integers and reals into T, e.g. a COUNT(*)
			// long into an int.
			return value == null || value is DBNull ? notFound : (T)Convert.ChangeType(value, typeof(T));
		}

		private static DataRow FirstRow(DataTable table)
		{
			// Returns null, not an exception, when nothing matched.
			return table.Rows.Count > 0 ? table.Rows[0] : null;
		}
	}
}
