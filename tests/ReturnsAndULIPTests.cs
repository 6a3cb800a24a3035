/*
 * Checks XIRR returns and ULIP charge tables against small cases worked out by hand. The XIRR test
 * places deposits and cash outs around a fixed cut-off, some flagged in VMPR_DATA, and expects
 * annual percentages rounded to two places. The ULIP tests share the rates from ULIPRates, where
 * the row in force depends on the calculation date.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.IBridge.VMGold.MI;
using Bralerio.AppServices.MediatorBridge.VMGold.MI;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MI;
using Xunit;

namespace Bralerio.AppServices.Tests
{
	// XIRR returns through CommonLibBridge; charges, benefit illustration and fund performance
	// through ULIPCalculatorBridge.
	public class ReturnsAndULIPTests
	{
		/// <summary>
		/// Flows dated on the cut-off count; later ones do not.
		/// </summary>
		private static readonly DateTime Till = new DateTime(2026, 1, 1);

		[Fact]
		public void XIRRByPolicyMemberAndGroup()
		{
			DataLib db = Db.Create().Insert("MEMBERS(MEMB_ID, GROU_ID)", 1, 1, 2, 1, 3, 2)
				.Insert("POLICIES(POLI_KEY, INSU_ID, MEMB_ID)", 1, 1, 1, 2, 1, 2, 3, 1, 3, 4, 1, 3)
				.Insert("PREM_DEPOS(POLI_KEY, FUND_ID, DEPO_DATE, AMOUNT, VMPR_DATA)", 1, 1, "2025-01-01", 1000, 0, 1, 2, "2025-01-01", 1000, 0,
					1, 1, "2025-01-01", 500, 1, 1, 1, "2026-06-01", 1000, 0, 2, 1, "2025-01-01", 1000, 0, 4, 1, "2025-01-01", 1000, 0)
				.Insert("CASH_OUTS(POLI_KEY, FUND_ID, CASH_DATE, AMOUNT, VMPR_DATA)", 4, 1, "2026-01-01", 1100, 0, 4, 1, "2025-07-01", 60, 1, 4, 1, "2026-02-01", 70, 0);
			ICommonLibBridge bridge = new CommonLibBridge(db);
			// 1000 out, 1100 back a year later; the VMPro deposit and the one after tillDate left out.
			Assert.Equal(10, bridge.GetXIRR(1, 1, 1, 1100, false, Till));
			// With the flagged 500 included, 1500 goes out and 1100 comes back a year later,
			// giving -26.67.
			Assert.Equal(-26.67, bridge.GetXIRR(1, 1, 1, 1100, true, Till));
			// Fund 0 takes both funds: 2000 goes out and 2100 comes back, giving 5.
			Assert.Equal(5, bridge.GetXIRR(1, 1, 0, 2100, false, Till));
			// Every policy has INSU_ID 1, and a first argument of 2 gives 0.
			Assert.Equal(0, bridge.GetXIRR(2, 1, 0, 1100, false, Till));
			// Policy 4's cash out of 1100 on the cut-off serves as the inflow, so a value of 0
			// still gives 10.
			Assert.Equal(10, bridge.GetXIRR(1, 4, 0, 0, false, Till));
			// Member 1 holds only policy 1, whose unflagged deposits before the cut-off total
			// 2000.
			Assert.Equal(5, bridge.GetXIRR(1, 2100, XIRRType.Member, false, Till));
			// Group 1: members 1 and 2, three deposits of 1000.
			Assert.Equal(21, bridge.GetXIRR(1, 3630, XIRRType.Group, false, Till));

			// Only the unflagged 1100 is returned; with flagged rows included, the 2025-07-01 row
			// comes first.
			Assert.Equal(1100.0, ((DataRow)Assert.Single(bridge.GetCashOutTillDate(4, false, Till).Rows))["AMOUNT"]);
			Assert.Equal("2025-07-01", bridge.GetCashOutTillDate(4, true, Till).Rows[0]["CASH_DATE"]);
		}

		private static DataLib ULIPRates()
		{
			return Db.Create().Insert("FUNDS(FUND_ID, FMC_RATE)", 1, 1.0, 2, 3.0)
				.Insert("ADMIN_CHARGES(PROD_ID, FROM_DATE, PREM_MODE, YEAR_FROM, YEAR_TO, CHAR_TYPE, CHAR_RATE)", 1, "2020-01-01", "R", 1, 99, "F", 50,
					1, "2024-01-01", "R", 1, 99, "F", 60, 1, "2024-01-01", "R", 1, 99, "P", 2, 1, "2024-01-01", "R", 1, 99, "S", 1, 1, "2024-01-01", "S", 1, 99, "F", 10)
				.Insert("ALLOC_CHARGES(PROD_ID, FROM_DATE, YEAR_FROM, YEAR_TO, ALLOC_PERC)", 1, "2020-01-01", 1, 1, 20, 1, "2020-01-01", 2, 99, 5)
				.Insert("MORTALITY_RATES(PROD_ID, FROM_DATE, GENDER, AGE, RATE)", 1, "2020-01-01", "F", 33, 1.0, 1, "2020-01-01", "F", 34, 1.0,
					1, "2020-01-01", "F", 35, 1.1, 1, "2020-01-01", "M", 34, 2.0);
		}

		private static double[] Column(DataTable table, string column)
		{
			return table.Rows.Cast<DataRow>().Select(row => Convert.ToDouble(row[column])).ToArray();
		}

		[Fact]
		public void ULIPCharges()
		{
			IULIPCalculatorBridge bridge = new ULIPCalculatorBridge(ULIPRates());
			// Monthly 1000 is 12000 a year: 60 x 12 + 2 % of 12000 + 1 per 1000 of 100000, no premium charge after ppt.
			Assert.Equal(new[] { 1060.0, 1060, 820 }, Column(bridge.GetPolicyAdminCharges(1, new DateTime(2025, 1, 1), 3, 2, "R", "M", 1000, 100000), "ADMIN_CHARGE"));
			// Before 2024 only the 2020 row applies: 50 a month, or 600 a year.
			Assert.Equal(new[] { 600.0 }, Column(bridge.GetPolicyAdminCharges(1, new DateTime(2023, 12, 31), 1, 1, "R", "M", 1000, 100000), "ADMIN_CHARGE"));
			// Mode S has only a flat charge of 10 a month, giving 120.
			Assert.Equal(new[] { 120.0 }, Column(bridge.GetPolicyAdminCharges(1, new DateTime(2025, 1, 1), 1, 1, "S", "M", 1000, 100000), "ADMIN_CHARGE"));
			// The span from 2024-03-01 to 2025-06-01 falls in policy year 2. Quarterly 1000 is
			// 4000 a year, and 5 % of that is 200.
			Assert.Equal(new object[] { 2, 4000.0, 5.0, 200.0 },
				bridge.GetPremAllocDeduction(1, new DateTime(2024, 3, 1), 10, 5, 100000, 1000, "Q", new DateTime(2025, 6, 1)).Rows[0].ItemArray);
			// Born on 1990-06-01, the life is 34 on 2025-01-01 and then 35. Rates of 1.0 and 1.1
			// per 1000 of 200000 give 200 and 220.
			DataTable mortality = bridge.GetMortalityCharges(1, new DateTime(2025, 1, 1), "F", new DateTime(1990, 6, 1), "Y", 200000, 2, 2);
			Assert.Equal(new[] { 34.0, 35 }, Column(mortality, "AGE"));
			Assert.Equal(new[] { 200.0, 220 }, Column(mortality, "MORTALITY_CHARGE"));
		}

		[Fact]
		public void BenefitIllustration()
		{
			IULIPCalculatorBridge bridge = new ULIPCalculatorBridge(ULIPRates());
			DataTable illustration = bridge.GetUlipBenefitIllustration(1, new DateTime(1990, 6, 1), "F", new DateTime(2024, 1, 1), 3, 2, 100000, 1000, "M", 10, 10, null, 1).Tables["ILLUSTRATION"];
			// Year 1: 12000 less allocation 2400, admin 1060, mortality 100, tax 116, grown by 10 % to 9156.4, less FMC 1 %.
			Assert.Equal(new object[] { 1, 33, 12000.0, 2400.0, 1060.0, 100.0, 116.0, 91.56, 9064.84, 100000.0 }, illustration.Rows[0].ItemArray);
			// No premium is due after the 2-year paying term.
			Assert.Equal(new[] { 12000.0, 12000, 0 }, Column(illustration, "PREMIUM"));
			DataTable funds = new DataTable();
			funds.Columns.Add("FUND_ID", typeof(int));
			funds.Columns.Add("FUND_PERC", typeof(double));
			funds.Rows.Add(1, 50);
			funds.Rows.Add(2, 50);
			illustration = bridge.GetUlipBenefitIllustration(1, new DateTime(1990, 6, 1), "F", new DateTime(2024, 1, 1), 3, 2, 100000, 1000, "M", 10, 10, funds.DefaultView, 0).Tables[0];
			// Equal shares in funds charging 1 % and 3 % weight the FMC to 2 %. 2 % of 9156.4 is
			// 183.128, rounded to 183.13.
			Assert.Equal(183.13, illustration.Rows[0]["FMC"]);
		}

		[Fact]
		public void FundPerformance()
		{
			IULIPCalculatorBridge bridge = new ULIPCalculatorBridge(Db.Create()
				.Insert("NAVS(FUND_ID, NAV_DATE, NAV)", 1, "2025-01-01", 10, 1, "2025-07-01", 11, 1, "2026-01-01", 12.5));
			// 12.5 against 10 twelve months earlier gives 25; against 11 six months earlier, it
			// gives 13.64.
			Assert.Equal(25.0, bridge.GetFundPerformance(1, 12));
			Assert.Equal(13.64, bridge.GetFundPerformance(1, 6));
			// No NAV 24 months back, or no NAVs at all, gives DBNull.Value.
			Assert.Equal(DBNull.Value, bridge.GetFundPerformance(1, 24));
			Assert.Equal(DBNull.Value, bridge.GetFundPerformance(2, 12));
		}
	}
}
