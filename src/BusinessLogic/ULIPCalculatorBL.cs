/*
 * Computes ULIP charges and a yearly benefit illustration from effective-dated rate tables.
 * GetRatesInForce narrows each charge table to the product's rows with the latest FROM_DATE on or
 * before a date; rows are then matched per year by year band or age. The illustration builds the
 * admin and mortality tables once and asks for each year's premium and allocation deduction. It
 * then rolls the fund value forward year by year. Fund performance reuses CommonLibBL.GetNAV.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MI
{
	/// <summary>
	/// Business logic behind ULIPCalculatorBridge: ULIP charges, the benefit illustration and
	/// fund performance. Money is rounded to 2 places.
	/// </summary>
	public class ULIPCalculatorBL
	{
		private DataLib dataLib;

		public ULIPCalculatorBL(DataLib dataLib)
		{
			if (dataLib == null)
			{
				throw new ArgumentNullException("dataLib");
			}
			this.dataLib = dataLib;
		}

		public DataTable GetPolicyAdminCharges(int prodID, DateTime calcDate, int term, int ppt, string mode, string payMode, double premium, double sumAssu)
		{
			DataTable rates = GetRatesInForce("ADMIN_CHARGES", " AND PREM_MODE = @p2", prodID, calcDate, mode);
			DataTable charges = NewTable("POLI_YEAR", "ADMIN_CHARGE");
			for (int year = 1; year <= term; year++)
			{
				double charge = 0;
				// Every row whose year band covers this year adds to the charge.
				foreach (DataRow rate in rates.Select(YearFilter(year)))
				{
					double charRate = Convert.ToDouble(rate["CHAR_RATE"]);
					switch (rate["CHAR_TYPE"].ToString())
					{
						// F is a monthly amount times 12 (60 gives 720), P a percent of annual
						// premium only within the paying term, S a rate per thousand sum assured.
						// Other types add nothing.
						case "F": charge += charRate * 12; break;
						case "P": charge += year > ppt ? 0 : AnnualPremium(premium, payMode) * charRate / 100; break;
						case "S": charge += sumAssu * charRate / 1000; break;
					}
				}
				charges.Rows.Add(year, Math.Round(charge, 2));
			}
			return charges;
		}

		public DataTable GetPremAllocDeduction(int prodID, DateTime commDate, int term, int ppt, double sumAssu, double premium, string payMode, DateTime calcDate)
		{
			// Policy year is completed years plus one: commencement 2026-01-01 and calcDate
			// 2027-01-01 give year 2.
			int year = WholeYears(commDate, calcDate) + 1;
			// No premium, and so no deduction, after the paying term or the policy term.
			double annualPremium = year > ppt || year > term ? 0 : AnnualPremium(premium, payMode);
			// Rates in force at commencement are used; a year no band covers gets 0 %.
			double allocPerc = GetRate(GetRatesInForce("ALLOC_CHARGES", "", prodID, commDate), YearFilter(year), "ALLOC_PERC");
			DataTable deduction = NewTable("POLI_YEAR", "PREMIUM", "ALLOC_PERC", "DEDUCTION");
			deduction.Rows.Add(year, annualPremium, allocPerc, Math.Round(annualPremium * allocPerc / 100, 2));
			return deduction;
		}

		public DataTable GetMortalityCharges(int prodID, DateTime calcDate, string gender, DateTime dateOfBirth, string payMode, double sumAssured, int term, int ppt)
		{
			DataTable rates = GetRatesInForce("MORTALITY_RATES", " AND GENDER = @p2", prodID, calcDate, gender);
			DataTable charges = NewTable("POLI_YEAR", "AGE", "RATE", "MORTALITY_CHARGE");
			for (int year = 1; year <= term; year++)
			{
				// Age at calcDate plus years already run: born 1990-06-01 and calcDate 2026-01-01
				// give 35 in year 1 and 36 in year 2.
				int age = WholeYears(dateOfBirth, calcDate) + year - 1;
				double rate = GetRate(rates, "AGE = " + age, "RATE");
				// Rate per thousand: 500000 at 1.2 is 600; a missing age gives 0.
				charges.Rows.Add(year, age, rate, Math.Round(sumAssured * rate / 1000, 2));
			}
			return charges;
		}

		public DataSet GetUlipBenefitIllustration(int prodID, DateTime birthDate, string gender, DateTime commdate, int term, int ppt, double sumAssu, double instPremium, string payMode, float stRate, double growthRate, DataView dvfunds, int fundID)
		{
			// A one-year paying term selects single-premium admin rates (S); any other selects
			// regular ones (R).
			DataTable adminCharges = GetPolicyAdminCharges(prodID, commdate, term, ppt, ppt == 1 ? "S" : "R", payMode, instPremium, sumAssu);
			DataTable mortalityCharges = GetMortalityCharges(prodID, commdate, gender, birthDate, payMode, sumAssu, term, ppt);
			// A positive fundID uses that fund's FMC; otherwise the funds are weighted by
			// FUND_PERC, e.g. 60 at 1.35 plus 40 at 0.9 gives 1.17.
			double fmcRate = fundID > 0 ? GetFmcRate(fundID) : dvfunds.Cast<DataRowView>().Sum(fund => GetFmcRate(fund["FUND_ID"]) * Convert.ToDouble(fund["FUND_PERC"]) / 100);
			DataTable illustration = NewTable("POLI_YEAR", "AGE", "PREMIUM", "ALLOC_CHARGE", "ADMIN_CHARGE", "MORTALITY_CHARGE", "SERVICE_TAX", "FMC", "FUND_VALUE", "DEATH_BENEFIT");
			illustration.TableName = "ILLUSTRATION";
			double fundValue = 0;
			for (int year = 1; year <= term; year++)
			{
				// calcDate advances a year each pass, so the row is for this policy year.
				DataRow allocation = GetPremAllocDeduction(prodID, commdate, term, ppt, sumAssu, instPremium, payMode, commdate.AddYears(year - 1)).Rows[0];
				DataRow mortality = mortalityCharges.Rows[year - 1];
				double premium = (double)allocation["PREMIUM"], allocCharge = (double)allocation["DEDUCTION"];
				double adminCharge = (double)adminCharges.Rows[year - 1]["ADMIN_CHARGE"], mortalityCharge = (double)mortality["MORTALITY_CHARGE"];
				double serviceTax = Math.Round((adminCharge + mortalityCharge) * stRate / 100, 2);
				// Last year's value plus this year's premium, less allocation, admin, mortality
				// and tax, grown by growthRate percent.
				double grown = (fundValue + premium - allocCharge - adminCharge - mortalityCharge - serviceTax) * (1 + growthRate / 100);
				double fmc = Math.Round(grown * fmcRate / 100, 2);
				// FMC comes off the grown value, and the rounded result carries into next year.
				fundValue = Math.Round(grown - fmc, 2);
				illustration.Rows.Add(year, mortality["AGE"], premium, allocCharge, adminCharge, mortalityCharge, serviceTax, fmc, fundValue, Math.Max(sumAssu, fundValue));
			}
			DataSet benefitIllustration = new DataSet();
			benefitIllustration.Tables.Add(illustration);
			return benefitIllustration;
		}

		public object GetFundPerformance(int fundID, int month)
		{
			object lastDate = dataLib.ExecuteScalar("SELECT MAX(NAV_DATE) FROM NAVS WHERE FUND_ID = @p0", fundID);
			if (lastDate is DBNull)
			{
				return DBNull.Value;
			}
			CommonLibBL commonLibBL = new CommonLibBL(dataLib);
			double lastNAV = commonLibBL.GetNAV(fundID, DataLib.ToDate(lastDate), 0);
			double pastNAV = commonLibBL.GetNAV(fundID, DataLib.ToDate(lastDate).AddMonths(-month), 0);
			// With no NAV on or before the earlier date, GetNAV gives 0, and DBNull is returned
			// instead of dividing by zero.
			return pastNAV == 0 ? DBNull.Value : (object)Math.Round((lastNAV - pastNAV) / pastNAV * 100, 2);
		}

		/// <summary>
		/// The product's rows of a charge table with the latest FROM_DATE on or before the date
		/// (@p0 the product, @p1 the date, the filter's values from @p2).
		/// </summary>
		private DataTable GetRatesInForce(string table, string filter, params object[] values)
		{
			// The filter text appears in both the outer and inner query, so its @p2 value applies
			// to both.
			return dataLib.GetDataTable("SELECT * FROM " + table + " WHERE PROD_ID = @p0" + filter + " AND FROM_DATE = (SELECT MAX(FROM_DATE) FROM "
				+ table + " WHERE PROD_ID = @p0" + filter + " AND FROM_DATE <= @p1)", values);
		}

		private double GetFmcRate(object fundID)
		{
			return Convert.ToDouble(dataLib.ExecuteScalar("SELECT FMC_RATE FROM FUNDS WHERE FUND_ID = @p0", fundID));
		}

		private static double GetRate(DataTable rates, string filter, string column)
		{
			DataRow[] found = rates.Select(filter);
			return found.Length > 0 ? Convert.ToDouble(found[0][column]) : 0;
		}

		private static string YearFilter(int year)
		{
			// Both band ends are inclusive.
			return "YEAR_FROM <= " + year + " AND YEAR_TO >= " + year;
		}

		private static double AnnualPremium(double premium, string payMode)
		{
			switch (payMode)
			{
				// Instalments per year: half-yearly 2, quarterly 4, monthly 12; "Y" and any other
				// code count once.
				case "H": return premium * 2;
				case "Q": return premium * 4;
				case "M": return premium * 12;
				default: return premium;
			}
		}

		private static int WholeYears(DateTime from, DateTime to)
		{
			int years = to.Year - from.Year;
			// One less when the anniversary in the end year hasn't come yet.
			return from.AddYears(years) > to ? years - 1 : years;
		}

		private static DataTable NewTable(params string[] columns)
		{
			DataTable table = new DataTable();
			foreach (string column in columns)
			{
				// POLI_YEAR and AGE are int and the rest double, which the illustration's (double)
				// casts rely on.
				table.Columns.Add(column, column == "POLI_YEAR" || column == "AGE" ? typeof(int) : typeof(double));
			}
			return table;
		}
	}
}
