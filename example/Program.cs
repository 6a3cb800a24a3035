/*
 * Builds a throwaway SQLite portfolio database and seeds it with one company, two funds with NAVs,
 * one member with a policy and two deposits, and charge rows. It then prints what the two bridges
 * compute from that data. Both bridges share the one DataLib, so they read the rows inserted here.
 */
using System;
using System.Data;
using System.IO;
using Bralerio.AppServices.IBridge.VMGold.MI;
using Bralerio.AppServices.MediatorBridge.VMGold.MI;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MI;

// Creates a database from Schema.sql, adds a few rows and prints what the bridges return.
string file = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "portfolio_" + Guid.NewGuid().ToString("N") + ".db");
DataLib dataLib = new DataLib("Data Source=" + file);
dataLib.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema", "Schema.sql")));
dataLib.ExecuteNonQuery("INSERT INTO LETTER_HEAD(COMP_NAME, CITY) VALUES (@p0, @p1)", "Sunrise Investments", "Pune");
dataLib.ExecuteNonQuery("INSERT INTO FUNDS VALUES (@p0, @p1, @p2), (@p3, @p4, @p5)", 1, "Equity Growth", 1.35, 2, "Debt Plus", 0.9);
// Parameters bind by position, so @p0 and @p3 are reused across rows: fund 1 gets 20 and 23.5 a
// year apart.
dataLib.ExecuteNonQuery("INSERT INTO NAVS(FUND_ID, NAV_DATE, NAV) VALUES (@p0, @p1, @p2), (@p0, @p3, @p4), (@p5, @p3, @p6)", 1, "2025-01-01", 20, "2026-01-01", 23.5, 2, 11.2);
dataLib.ExecuteNonQuery("INSERT INTO NAV_TICKERS VALUES (@p0, @p1), (@p0, @p2)", 7, 1, 2);
dataLib.ExecuteNonQuery("INSERT INTO MEMBERS(MEMB_ID, GROU_ID, MEMB_NAME) VALUES (@p0, @p0, @p1)", 1, "Asha Rao");
dataLib.ExecuteNonQuery("INSERT INTO POLICIES(POLI_KEY, INSU_ID, POLI_NO, MEMB_ID, PROD_ID) VALUES (@p0, @p0, @p1, @p0, @p0)", 1, "U-100");
dataLib.ExecuteNonQuery("INSERT INTO PREM_DEPOS(POLI_KEY, FUND_ID, DEPO_DATE, AMOUNT) VALUES (@p0, @p0, @p1, @p3), (@p0, @p0, @p2, @p3)", 1, "2024-01-01", "2025-01-01", 50000);
dataLib.ExecuteNonQuery("INSERT INTO ADMIN_CHARGES VALUES (@p0, @p1, @p2, @p0, @p3, @p4, @p5)", 1, "2020-01-01", "R", 99, "F", 60);
dataLib.ExecuteNonQuery("INSERT INTO ALLOC_CHARGES VALUES (@p0, @p1, @p0, @p0, @p2), (@p0, @p1, @p3, @p4, @p5)", 1, "2020-01-01", 20, 2, 99, 5);
dataLib.ExecuteNonQuery("INSERT INTO MORTALITY_RATES VALUES (@p0, @p1, @p2, @p3, @p4), (@p0, @p1, @p2, @p5, @p6), (@p0, @p1, @p2, @p7, @p8)", 1, "2020-01-01", "M", 35, 1.2, 36, 1.3, 37, 1.4);

ICommonLibBridge commonLib = new CommonLibBridge(dataLib);
IULIPCalculatorBridge ulipCalculator = new ULIPCalculatorBridge(dataLib);
DataRow version = commonLib.GetCurrentDBVersion().Rows[0];
Console.WriteLine("Database:     " + file + " (version " + string.Join(".", version.ItemArray) + ")");
Console.WriteLine("Company:      " + commonLib.GetCompanyName());
Console.WriteLine("NAV ticker:   " + commonLib.GetNAVTicker(7));
Console.WriteLine("Demo over:    " + commonLib.IsDemoOverFlow());
// Insurer 1, policy key 1 and fund 0 (fund filter off), measured to 2026-01-01. If both deposits
// count, the flows are -50000, -50000 and +112000.
Console.WriteLine("Policy XIRR:  " + commonLib.GetXIRR(1, 1, 0, 112000, false, new DateTime(2026, 1, 1)) + " %");
Console.WriteLine("Member XIRR:  " + commonLib.GetXIRR(1, 112000, XIRRType.Member, false, new DateTime(2026, 1, 1)) + " %");
// The latest NAV, 23.5 on 2026-01-01, against 20 twelve months earlier gives (23.5 - 20) / 20 ×
// 100 = 17.5.
Console.WriteLine("Fund 1, 12 months: " + ulipCalculator.GetFundPerformance(1, 12) + " %");
Console.WriteLine("ULIP illustration (premium 50000 a year, growth 8 %):");
// Here ppt 3 selects the "R" admin rates and fundID 1 means the null fund view is never read. The
// member is 35 on 2026-01-01, so the three years use ages 35 to 37.
DataTable illustration = ulipCalculator.GetUlipBenefitIllustration(1, new DateTime(1990, 6, 1), "M", new DateTime(2026, 1, 1), 3, 3, 500000, 50000, "Y", 18, 8, null, 1).Tables["ILLUSTRATION"];
foreach (DataRow year in illustration.Rows)
{
	Console.WriteLine("  year " + year["POLI_YEAR"] + ", age " + year["AGE"] + ": fund value " + year["FUND_VALUE"] + ", death benefit " + year["DEATH_BENEFIT"]);
}
