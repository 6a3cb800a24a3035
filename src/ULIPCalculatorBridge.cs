/*
 * Forwards insurance calculator requests to a single business-logic object that is built over the
 * data library on first use and cached in a field. Each working method calls CreateBLInstance
 * first and then passes its arguments through unchanged, rethrowing any exception as it is. Only
 * failures in building the business-logic object are wrapped with a location message.
 */
using System;
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MI;
using Bralerio.AppServices.IBridge.VMGold.MI;

namespace Bralerio.AppServices.MediatorBridge.VMGold.MI
{
	/// <summary>
	/// Summary description for ULIPCalculatorBridge.
	/// </summary>
	public class ULIPCalculatorBridge : IULIPCalculatorBridge
	{
		/// <summary>
		/// This field stays null until the first forwarding call. After that one instance serves
		/// every call on this bridge.
		/// </summary>
		private ULIPCalculatorBL uLIPCalculatorBL=null;

        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public ULIPCalculatorBridge(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

		public DataTable GetPolicyAdminCharges(int prodID,DateTime calcDate,int term,int ppt,string mode,string payMode,double premium,double sumAssu)
		{
			try
			{
				// CreateBLInstance must run first because the field starts null. Without it, the
				// first call would throw a NullReferenceException.
				CreateBLInstance();
                return uLIPCalculatorBL.GetPolicyAdminCharges(prodID, calcDate, term, ppt, mode, payMode, premium, sumAssu);
			}
			catch
			{
				// A bare throw rethrows the original exception with its stack trace, so callers
				// see the business-logic error unchanged.
				throw;
			}
		}

		public DataTable GetPremAllocDeduction(int prodID,DateTime commDate,int term,int ppt,double sumAssu,double premium,string payMode,DateTime calcDate)
		{
			try
			{
				CreateBLInstance();
                return uLIPCalculatorBL.GetPremAllocDeduction(prodID, commDate, term, ppt, sumAssu, premium, payMode, calcDate);
			}
			catch
			{
				throw;
			}
		}

		public DataTable GetPremAllocCharges(int prodID,DateTime calcDate)
		{
			throw new System.Exception("The method or operation is not implemented.");
		}

		public DataTable GetFundManageCharges(int prodID,int fundID,DateTime calcDate)
		{
			throw new System.Exception("The method or operation is not implemented.");
		}

		public DataSet GetUlipBenefitIllustration(int prodID,DateTime birthDate,string gender,DateTime commdate,int term,int ppt,double sumAssu,double instPremium,string payMode,float stRate,double growthRate,DataView dvfunds,int fundID)
		{
			try
			{
				CreateBLInstance();
                // All thirteen arguments are forwarded in order, including the fund DataView,
                // which is passed by reference.
                return uLIPCalculatorBL.GetUlipBenefitIllustration(prodID, birthDate, gender, commdate, term, ppt, sumAssu, instPremium, payMode, stRate, growthRate, dvfunds, fundID);
			}
			catch
			{
				throw;
			}
		}

		public DataTable GetMortalityCharges(int prodID,DateTime calcDate,string gender,DateTime dateOfBirth,string payMode,double sumAssured,int term,int ppt)
		{
			try
			{
				CreateBLInstance();
                return uLIPCalculatorBL.GetMortalityCharges(prodID, calcDate, gender, dateOfBirth, payMode, sumAssured, term, ppt);
			}
			catch
			{
				throw;
			}
		}

		public object GetFundPerformance(int fundID,int month)
		{
			try
			{
				CreateBLInstance();
                return uLIPCalculatorBL.GetFundPerformance(fundID, month);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Creates a ULIPCalculator Instance
		/// </summary>
		private void CreateBLInstance()
		{
			try
			{
				// Building only when the field is null keeps a single instance. If the constructor
				// fails, the field stays null, so the next call tries again, and the error is
				// wrapped with this method's location.
				if(uLIPCalculatorBL==null)
				{
                    uLIPCalculatorBL = new ULIPCalculatorBL(dataLibrary);
				}
			}
			catch (System.Exception exp)
			{
				//To Identitfy the Exception Raised from where
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.ULIPCalculatorBridge.CreateBLInstance() " + exp.Message,exp);

			}
		}

        public DataSet GetUlipBenefitIllustration(int prodID, DateTime birthDate, string gender, DateTime commdate, int term, int ppt, double sumAssu, double instPremium, string payMode, float stRate, double growthRate, int fundID)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
	}
}
