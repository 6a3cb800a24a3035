/*
 * Declares what the common-library bridge offers over settings, licensing, NAVs, policies, groups,
 * LIC benefits and XIRR returns. Program reaches CommonLibBridge only through this interface. Most
 * members match a CommonLibBL method of the same name and arguments.
 */
using System;
using System.Data;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MI;

namespace Bralerio.AppServices.IBridge.VMGold.MI
{
	public interface ICommonLibBridge
	{
		DataTable GetLetterHead();
		DataTable GetServerHostName();
		string GetCheckSumData();
		string GetCustomerInfo(string encryptkeyForCustomerInfo,string serialCode,string licenceKey);
		/// <summary>
		/// In CommonLibBL, NAV is returned when the fund has no NAV on or before transactionDate.
		/// </summary>
		double GetNAV(int fundID,DateTime transactionDate,double NAV);
		string GetNAVTicker(Object userID);
		DataTable GetNAVTickerData(object userID);
		string GetCurrentCheckSum();
		DataTable GetCurrentDBVersion();
		DataTable GetMinDBVersion(byte applMajorVer,byte applMinorVer,byte applBuildVersion);
		/// <summary>
		/// CommonLibBL's version increments the counter on the given transaction's connection.
		/// </summary>
		int GetNewID(System.Data.IDbTransaction transaction);
		int GetMasterNewID(string tableName, string columName, IDbTransaction transaction);
		bool IsVmproInstalled();
		string GetCompanyName();
		DateTime GetLastNAVDate();
		string GetBackupPath();
		byte GetBackupNoOfDays();
		bool IsJointLifeAvailable(int productID);
		int GetPolicyKey(int insurerID,string policyNo);
		DateTime GetLastUpdatedNAVDate();
		bool IsCommissionRateExist(DataRow masterRow);
		void SaveSchemeData(string scheInfo, string otheInfo, LicenseType licenseType);
		System.Data.DataRow GetSchemeData(int schemeId);
		System.Data.DataRow GetSchemeData(string scheInfo);
		bool TakeDataBackup();
		bool IsPoliExistForInsu( int InsuID);
		bool IsPoliExistForInsu(string policyNo, int insuID);
		/// <summary>
		/// CommonLibBL's version also appends newly found members to dtMatuBeneMemb.
		/// </summary>
		DataTable GetLICSurvivalBenefits(DateTime startDate, DateTime endDate, string strVMProAgency, string poliStatCode, DataTable dtMembers, DataTable dtMatuBeneMemb);
		DataTable GetLICMaturityBeneficiaryMembers(DateTime startDate, DateTime endDate, string strVMProAgency, string poliStatCode,DataTable dtMembers);
		DataTable GetMembLICPolicies(DataTable dtMembers);
		DataTable GetGroupMembersTable(DataView dvGroups, DataView dvMembers);
		/// <summary>
		/// CommonLibBL's version makes the table on conn, where later queries must run to see it.
		/// </summary>
		string CreateTempTable(System.Data.IDbConnection conn, string tableName, DataView viewID, string[] columnName);
		int GetHeadMembId(string groupCode);
		int GetCommBillId(string billCode, int agenID);
		string GetGroupName(string groupCode);
		bool HideSMSAndPortfolioMenu(bool hide);
		bool HideSMSMenu(bool hide);
		void HidePortFolioMenu(bool hide);
		bool IsPremDepoOrRecordUpdated(int PoliKey);
		object GetPolicyLastPremDepoDueDate(int PoliKey);
		/// <summary>
		/// In CommonLibBL, true only for a Demo licence with more than 10 members.
		/// </summary>
		bool IsDemoOverFlow();
		DataTable GetProductCategory(int productId);
		bool IsReportScheduleIntimation(int scheduleConfID);
		/// <summary>
		/// CommonLibBL returns these in percent to 2 places, or 0 when no rate is found. The
		/// overloads without tillDate measure to today.
		/// </summary>
		double GetXIRR(int insuID, int poliKey, int fundID, double marketValue,bool showVMProData);
		double GetXIRR(int insuID, int poliKey, int fundID, double marketValue,bool showVMProData, DateTime tillDate);
		double GetXIRR(int groupMemberID, double marketValue, XIRRType isGroupMemeberXIRR,bool showVMProData);
		double GetXIRR(int groupMemberID, double marketValue, XIRRType isGroupMemeberXIRR,bool showVMProData, DateTime tillDate);
		DataTable GetCashOutTillDate(long poliKey, bool isVMProPolicy, DateTime tillDate);
		string[] GetLicenceKeySerialCode(object licenceApplication);
		bool SaveTempScheduleConfig(string tempScheduleConfig, int scheduleId);
		void ShowHideCustomerLoginMenu(bool showCustomerLogin);
		bool ClearDEForm();
		int IsPremDepoEntryExist(DataRow masterRow);
		DataTable GetAgencyData();
		DataSet GetTheme();
		DataRow GetCustomerAddressing(int membID);
		string GetFlashFilesString(int miApplTypeID);
		bool UpdateLastImportDate(int structureID,DateTime lastImportDate);
	}
}
