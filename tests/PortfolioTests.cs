/*
 * Seeds small sets of funds, policies, groups and members and checks each CommonLibBridge lookup
 * for both a match and a miss. In the benefits test the calls chain: members found by the maturity
 * query are passed into the survival-benefit query, which adds to that same table.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.IBridge.VMGold.MI;
using Bralerio.AppServices.MediatorBridge.VMGold.MI;
using Bralerio.Shared.DataAccess;
using Xunit;

namespace Bralerio.AppServices.Tests
{
	// NAVs, products, policies, commission, groups and LIC benefits through CommonLibBridge.
	public class PortfolioTests
	{
		[Fact]
		public void NAVs()
		{
			// Fund 1 has NAVs of 10 and 12 and fund 2 has 5, and each update date falls after its
			// NAV date.
			DataLib db = Db.Create().Insert("FUNDS(FUND_ID, FUND_NAME)", 1, "Alpha", 2, "Beta").Insert("NAV_TICKERS(USER_ID, FUND_ID)", 7, 1, 7, 2)
				.Insert("NAVS(FUND_ID, NAV_DATE, NAV, UPDA_DATE)", 1, "2025-01-01", 10, "2025-01-02", 1, "2025-02-01", 12, "2025-02-03", 2, "2025-01-15", 5, "2025-01-16");
			ICommonLibBridge bridge = new CommonLibBridge(db);
			Assert.Equal(DateTime.MinValue, new CommonLibBridge(Db.Create()).GetLastNAVDate());
			// The NAV in force on 2025-01-31 is the 10 set on 2025-01-01; for a date before any
			// NAV, the third argument comes back.
			Assert.Equal(10, bridge.GetNAV(1, new DateTime(2025, 1, 31), -1));
			Assert.Equal(7.5, bridge.GetNAV(1, new DateTime(2024, 12, 31), 7.5));
			Assert.Equal(2, bridge.GetNAVTickerData(7).Rows.Count);
			// Each fund that user 7 follows is shown at its latest NAV with four decimals, joined
			// by " | ".
			Assert.Equal("Alpha : 12.0000 | Beta : 5.0000", bridge.GetNAVTicker(7));
			Assert.Equal(new DateTime(2025, 2, 1), bridge.GetLastNAVDate());
			Assert.Equal(new DateTime(2025, 2, 3), bridge.GetLastUpdatedNAVDate());
		}

		[Fact]
		public void ProductsAndPolicies()
		{
			DataLib db = Db.Create().Insert("PRODUCT_CATEGORIES(CATE_ID, CATE_NAME)", 3, "Endowment")
				.Insert("PRODUCTS(PROD_ID, CATE_ID, JOIN_LIFE)", 1, 3, 1, 2, 3, 0)
				.Insert("POLICIES(POLI_KEY, INSU_ID, POLI_NO)", 10, 1, "P-1", 11, 2, "P-1")
				.Insert("PREM_DEPOS(POLI_KEY, DUE_DATE)", 10, "2025-01-01", 10, "2026-01-01");
			ICommonLibBridge bridge = new CommonLibBridge(db);
			Assert.True(bridge.IsJointLifeAvailable(1));
			Assert.False(bridge.IsJointLifeAvailable(2));
			Assert.Equal("Endowment", bridge.GetProductCategory(1).Rows[0]["CATE_NAME"]);
			// Both policies are numbered P-1, under insurers 1 and 2, so a number finds a policy
			// only together with its insurer; a miss gives 0.
			Assert.Equal(11, bridge.GetPolicyKey(2, "P-1"));
			Assert.Equal(0, bridge.GetPolicyKey(3, "P-1"));
			Assert.True(bridge.IsPoliExistForInsu(1));
			Assert.False(bridge.IsPoliExistForInsu(3));
			Assert.True(bridge.IsPoliExistForInsu("P-1", 2));
			Assert.False(bridge.IsPoliExistForInsu("P-2", 1));
			// Policy 10 has two deposit rows and policy 11 has none.
			Assert.True(bridge.IsPremDepoOrRecordUpdated(10));
			Assert.False(bridge.IsPremDepoOrRecordUpdated(11));
			// The later due date is returned; a policy with no deposits gives DBNull.Value.
			Assert.Equal(new DateTime(2026, 1, 1), bridge.GetPolicyLastPremDepoDueDate(10));
			Assert.Equal(DBNull.Value, bridge.GetPolicyLastPremDepoDueDate(11));
			DataTable entry = new DataTable();
			entry.Columns.Add("POLI_KEY", typeof(int));
			entry.Columns.Add("DUE_DATE", typeof(DateTime));
			// The row matches on POLI_KEY and a DateTime DUE_DATE against the stored yyyy-MM-dd
			// text, giving 1 when found and 0 when not.
			Assert.Equal(1, bridge.IsPremDepoEntryExist(entry.Rows.Add(10, new DateTime(2025, 1, 1))));
			Assert.Equal(0, bridge.IsPremDepoEntryExist(entry.Rows.Add(11, new DateTime(2025, 1, 1))));
		}

		[Fact]
		public void Commission()
		{
			DataLib db = Db.Create().Insert("COMMISSION_RATES(AGEN_ID, INSU_ID, PROD_TYPE)", 1, 2, "ULIP").Insert("COMM_BILLS(BILL_ID, BILL_CODE, AGEN_ID)", 4, "B-1", 1);
			ICommonLibBridge bridge = new CommonLibBridge(db);
			// Untyped columns are enough; the rate is found only when agency, insurer and product
			// type all match.
			DataTable rate = new DataTable();
			rate.Columns.Add("AGEN_ID");
			rate.Columns.Add("INSU_ID");
			rate.Columns.Add("PROD_TYPE");
			Assert.True(bridge.IsCommissionRateExist(rate.Rows.Add(1, 2, "ULIP")));
			Assert.False(bridge.IsCommissionRateExist(rate.Rows.Add(1, 2, "TERM")));
			// B-1 exists only under agency 1, so agency 2 gives 0.
			Assert.Equal(4, bridge.GetCommBillId("B-1", 1));
			Assert.Equal(0, bridge.GetCommBillId("B-1", 2));
		}

		[Fact]
		public void GroupsAndMembers()
		{
			DataLib db = Db.Create().Insert("GROUPS(GROU_ID, GROU_CODE, GROU_NAME, HEAD_MEMB_ID)", 1, "G1", "Rao", 2, 2, "G2", "Iyer", 3)
				.Insert("MEMBERS(MEMB_ID, GROU_ID, SALU, MEMB_NAME, CITY)", 1, 1, "Mr", "Ravi", "Pune", 2, 1, "Mrs", "Asha", "Pune", 3, 2, "Mr", "Hari", "Goa");
			ICommonLibBridge bridge = new CommonLibBridge(db);
			DataView members = db.GetDataTable("SELECT * FROM MEMBERS").DefaultView;
			// The joined rows keep member order, and each row carries its group's name.
			DataTable groupMembers = bridge.GetGroupMembersTable(db.GetDataTable("SELECT * FROM GROUPS").DefaultView, members);
			Assert.Equal(new[] { "Rao Ravi", "Rao Asha", "Iyer Hari" }, groupMembers.Rows.Cast<DataRow>().Select(row => row["GROU_NAME"] + " " + row["MEMB_NAME"]));
			Assert.Equal(2, bridge.GetHeadMembId("G1"));
			Assert.Equal(0, bridge.GetHeadMembId("X"));
			Assert.Equal("Iyer", bridge.GetGroupName("G2"));
			Assert.Equal("", bridge.GetGroupName("X"));
			Assert.Equal("Asha", bridge.GetCustomerAddressing(2)["MEMB_NAME"]);
			Assert.Null(bridge.GetCustomerAddressing(9));
			using (IDbConnection conn = db.GetConnection())
			{
				// Only the rows the RowFilter lets through, members 1 and 2, and only the listed
				// columns go into the new table. The table is read back on the connection that
				// made it.
				members.RowFilter = "CITY = 'Pune'";
				string table = bridge.CreateTempTable(conn, "PICKED", members, new[] { "MEMB_ID", "MEMB_NAME" });
				Assert.Equal("Ravi,Asha", string.Join(",", db.GetDataTable(conn, "SELECT MEMB_NAME FROM " + table).Rows.Cast<DataRow>().Select(row => row[0])));
			}
		}

		[Fact]
		public void LICBenefits()
		{
			// Policy 12 is under insurer 2, and policy 13 belongs to member 3, who is not chosen.
			// So members 1 and 2 hold policies 10, 11 and 14, including the lapsed policy 14.
			DataLib db = Db.Create().Insert("INSURERS(INSU_ID, INSU_CODE)", 1, "LIC", 2, "HDFC").Insert("AGENCIES(AGEN_ID, AGEN_CODE)", 1, "VMP", 2, "OTH")
				.Insert("PRODUCTS(PROD_ID, PROD_NAME)", 1, "Money Back").Insert("SURVIVAL_BENEFITS(PROD_ID, POLI_YEAR, SB_PERC)", 1, 5, 15, 1, 10, 15)
				.Insert("MEMBERS(MEMB_ID, MEMB_NAME)", 1, "Ravi", 2, "Asha", 3, "Hari")
				.Insert("POLICIES(POLI_KEY, INSU_ID, POLI_NO, MEMB_ID, PROD_ID, AGEN_ID, COMM_DATE, MATU_DATE, SUM_ASSU, POLI_STAT_CODE)",
					10, 1, "L-10", 1, 1, 1, "2020-03-01", "2035-03-01", 100000, "IF", 11, 1, "L-11", 2, 1, 2, "2021-06-01", "2026-06-01", 200000, "IF",
					12, 2, "H-12", 1, 1, 1, "2020-03-01", "2026-03-01", 100000, "IF", 13, 1, "L-13", 3, 1, 1, "2020-03-01", "2026-07-01", 100000, "IF",
					14, 1, "L-14", 1, 1, 1, "2020-05-01", "2026-05-01", 100000, "LA");
			ICommonLibBridge bridge = new CommonLibBridge(db);
			DataTable chosen = db.GetDataTable("SELECT MEMB_ID FROM MEMBERS WHERE MEMB_ID IN (1, 2)");
			Func<DataTable, string> column0 = table => string.Join(",", table.Rows.Cast<DataRow>().Select(row => row[0]).OrderBy(value => value));
			Assert.Equal("10,11,14", column0(bridge.GetMembLICPolicies(chosen)));
			DateTime start = new DateTime(2026, 1, 1), end = new DateTime(2026, 12, 31);
			// In 2026, policy 14 matures for member 1 and policy 11 for member 2. An empty string
			// applies no filter, IF drops the lapsed policy 14, and VMP keeps only agency 1's
			// policy 14.
			Assert.Equal("1,2", column0(bridge.GetLICMaturityBeneficiaryMembers(start, end, "", "", chosen)));
			Assert.Equal("2", column0(bridge.GetLICMaturityBeneficiaryMembers(start, end, "", "IF", chosen)));
			Assert.Equal("1", column0(bridge.GetLICMaturityBeneficiaryMembers(start, end, "VMP", "", chosen)));

			DataTable paid = bridge.GetLICMaturityBeneficiaryMembers(start, end, "", "IF", chosen);
			// Policy 10 began on 2020-03-01, so its year-5 benefit, 15 % of 100000, is 15000 on
			// 2025-03-01. Policy 11's year 5 falls in 2026.
			DataTable benefits = bridge.GetLICSurvivalBenefits(new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), "", "IF", chosen, paid);
			Assert.Equal(new object[] { 1L, "L-10", "2025-03-01", 15000.0 }, ((DataRow)Assert.Single(benefits.Rows)).ItemArray);
			// After two calls, the passed table holds members 1 and 2 once each, so the benefit's
			// member is added without duplicates.
			bridge.GetLICSurvivalBenefits(new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), "", "IF", chosen, paid);
			Assert.Equal("1,2", column0(paid));
		}
	}
}
