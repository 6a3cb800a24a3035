/*
 * Declares the ULIP calculations that ULIPCalculatorBridge offers: charge tables per product at a
 * calculation date, a yearly benefit illustration as a DataSet, and a fund's return over some
 * months. The two illustration overloads differ only in the DataView of fund shares.
 */
using System;
using System.Data;

namespace Bralerio.AppServices.IBridge.VMGold.MI
{
	public interface IULIPCalculatorBridge
	{
		DataTable GetPolicyAdminCharges(int prodID,DateTime calcDate,int term,int ppt,string mode,string payMode,double premium,double sumAssu);
		DataTable GetPremAllocDeduction(int prodID,DateTime commDate,int term,int ppt,double sumAssu,double premium,string payMode,DateTime calcDate);
		DataTable GetPremAllocCharges(int prodID,DateTime calcDate);
		DataTable GetFundManageCharges(int prodID,int fundID,DateTime calcDate);
		DataSet GetUlipBenefitIllustration(int prodID,DateTime birthDate,string gender,DateTime commdate,int term,int ppt,double sumAssu,double instPremium,string payMode,float stRate,double growthRate,DataView dvfunds,int fundID);
		DataTable GetMortalityCharges(int prodID,DateTime calcDate,string gender,DateTime dateOfBirth,string payMode,double sumAssured,int term,int ppt);
		/// <summary>
		/// Returns object so that a period with no NAV can yield DBNull.Value.
		/// </summary>
		object GetFundPerformance(int fundID,int month);
		DataSet GetUlipBenefitIllustration(int prodID, DateTime birthDate, string gender, DateTime commdate, int term, int ppt, double sumAssu, double instPremium, string payMode, float stRate, double growthRate, int fundID);
	}
}
