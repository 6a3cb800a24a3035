/*
 * Forwards every call to a business-logic object built over one shared data library, so callers
 * reach that logic only through this bridge. Most methods first call CreateBLInstance, which
 * builds a single CommonLibBL on first use and keeps it in a field for all later calls on the same
 * bridge. The GetXIRR overloads and the methods after them up to ShowHideCustomerLoginMenu instead
 * build a new CommonLibBL for each call over the same data library. Error handling comes in four
 * styles. Some methods pass application exceptions on and wrap system exceptions with a location
 * prefix. Some rethrow with a bare throw, some have no handler at all, and the wrapping style is
 * used by the rest.
 */
using System;
using System.Data;
using Bralerio.AppServices.IBridge.VMGold.MI;
using Bralerio.AppServices.BusinessLogic.VMGold.MI;
using Bralerio.AppServices.Exception;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MI;

namespace Bralerio.AppServices.MediatorBridge.VMGold.MI
{
	/// <summary>
	/// Summary description for CommonLibBridge.
	/// </summary>
	public class CommonLibBridge : ICommonLibBridge
	{
		/// <summary>
		/// Starts null and is set by CreateBLInstance on the first call that needs it. After that
		/// the same instance serves every later call on this bridge, so any state it holds carries
		/// over between calls.
		/// </summary>
		private CommonLibBL commonLibBL=null;
		/// <summary>
		/// The data library is handed to every CommonLibBL this bridge builds, whether it is the
		/// cached one or a per-call one.
		/// </summary>
		private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

		/// <summary>
		/// The constructor only stores the reference and builds nothing. Any failure in building
		/// the business-logic object therefore shows up on the first forwarding call, not here.
		/// </summary>
		public CommonLibBridge(Bralerio.Shared.DataAccess.DataLib datalib)
		{
			dataLibrary = datalib;
		}

		/// <summary>
		/// This method is used to get the letter Head
		/// </summary>
		/// <returns>lettrHead</returns>
		public DataTable GetLetterHead()
		{
			try
			{
				// Each forwarding method calls this first because the field starts null. Without
				// it, the first call on a new bridge would throw a NullReferenceException.
				CreateBLInstance();
				return commonLibBL.GetLetterHead();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				// Application exceptions are passed on as they are, so an error already wrapped
				// further down is not wrapped a second time.
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				// The new message is a fixed prefix naming the method, followed directly by the
				// original message with no separator. For example, "Timeout expired." becomes
				// "...GetLetterHead()Timeout expired.". The original exception is kept as the
				// inner exception. An exception that derives from System.Exception but not from
				// SystemException matches neither clause and reaches the caller unwrapped.
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetLetterHead()" + sysExp.Message,sysExp);
			}
		}

		/// <summary>
		/// This method is used to get the server host name
		/// </summary>
		/// <returns>DataTable</returns>
		public DataTable GetServerHostName()
		{
			try
			{
				CreateBLInstance();
				return commonLibBL.GetServerHostName();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetServerHostName()" + sysExp.Message,sysExp);
			}
		}
		/// <summary>
		/// This method is used to get the check sum data
		/// </summary>
		/// <returns>string</returns>
		public string GetCheckSumData()
		{
			try
			{
				CreateBLInstance();
				return commonLibBL.GetCheckSumData();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetCheckSumData()" + sysExp.Message,sysExp);
			}
		}

		/// <summary>
		/// GetCustomerInfo
		/// </summary>
		/// <returns>string</returns>
		public string GetCustomerInfo(string encryptkeyForCustomerInfo,string serialCode,string licenceKey)
		{
			try
			{
				CreateBLInstance();
				// The key, serial code and licence key are passed through unchanged and in the
				// same order. Any decoding or checking of them happens in the business logic.
				return commonLibBL.GetCustomerInfo(encryptkeyForCustomerInfo,serialCode,licenceKey);
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetCustomerInfo()" + sysExp.Message,sysExp);
			}
		}

		/// <summary>
		/// This method returns the NAV
		/// </summary>
		/// <param name="fundID">To get NAV for the selected fund</param>
		/// <param name="transactionDate">To get NAV for the selected date</param>
		/// <returns>NAV</returns>
		public double GetNAV(int fundID,DateTime transactionDate,double NAV)
		{
			try
			{
				CreateBLInstance();
				// The NAV argument is forwarded along with the fund and date. The returned value
				// is whatever the business logic yields; this bridge does not combine it with the
				// argument.
				return commonLibBL.GetNAV(fundID,transactionDate,NAV);
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetNAV()" + sysExp.Message,sysExp);
			}
		}

		/// <summary>
		/// This method returns the NAV ticker text
		/// </summary>
		public string GetNAVTicker(Object userID)
		{
			try
			{
				CreateBLInstance();
				// The business-logic method is spelled GetNavTicker, with a lower-case "av", while
				// this bridge exposes GetNAVTicker.
				return commonLibBL.GetNavTicker(userID);
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetNAVTicker()" + sysExp.Message,sysExp);
			}
		}

		/// <summary>
		/// This method returns Data For the NAV Ticker
		/// </summary>
		public DataTable GetNAVTickerData(object userID)
		{
			try
			{
				CreateBLInstance();
				return commonLibBL.GetNAVTickerData(userID);
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetNavTickerData" + sysExp.Message,sysExp);
			}
		}

		/// <summary>
		/// This method is used to get the current check sum of the VMGOLD Application. 
		/// </summary>
		public string GetCurrentCheckSum()
		{	
			try
			{
				CreateBLInstance();
				return commonLibBL.GetCurrentCheckSum();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetCurrentCheckSum()" + sysExp.Message,sysExp);
			}
		}

		/// <summary>
		/// This method is used to get the current database Version
		/// </summary>
		public DataTable GetCurrentDBVersion()
		{
			try
			{
				CreateBLInstance();
				return commonLibBL.GetCurrentDBVersion();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetCurrentDBVersion()" + sysExp.Message,sysExp);
			}
		}

		/// <summary>
		/// This method is used to check the DB Minimum Version
		/// </summary>
		public DataTable GetMinDBVersion(byte applMajorVer,byte applMinorVer,byte applBuildVersion)
		{
			try
			{
				CreateBLInstance();
				// The three application version bytes are forwarded as given, in major, minor,
				// build order.
				return commonLibBL.GetMinDBVersion(applMajorVer,applMinorVer,applBuildVersion);
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetMinDBVersion()" + sysExp.Message,sysExp);
			}
		}

        public int GetNewID(System.Data.IDbTransaction transaction)
        {
            // Unlike the methods above, the second handler here catches System.Exception. Every
            // exception that is not an application exception is therefore wrapped, not only those
            // derived from SystemException.
            try
            {
                CreateBLInstance();
                // The caller's transaction is passed straight through so the business logic can
                // work inside it. This bridge never commits or rolls it back; that stays with the
                // caller.
                return this.commonLibBL.GetNewID(transaction);
            }
            catch (Bralerio.AppServices.Exception.Exception exp)
            {
                //To rethrow the exception
                throw exp;
            }
            catch (System.Exception exp)
            {
                //To Identitfy the Exception Raised from where
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MF.CommonLibBL.GetNewID()" + exp.Message, exp);
            }
        }

        public int GetMasterNewID(string tableName, string columName, IDbTransaction transaction)
        {
            try
            {
                CreateBLInstance();
                // The table and column names are forwarded as plain strings together with the
                // caller's transaction. The bridge does not check them.
                return this.commonLibBL.GetMasterNewID(tableName, columName, transaction);
            }
            catch (Bralerio.AppServices.Exception.Exception exp)
            {
                //To rethrow the exception
                throw exp;
            }
            catch (System.Exception exp)
            {
                //To Identitfy the Exception Raised from where
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MF.CommonLibBL.GetMasterNewID()" + exp.Message, exp);
            }
        }

        public bool IsVmproInstalled()
        {
            try
            {
                CreateBLInstance();
                // The wrapping prefix below names a method other than this one, so searching logs
                // for this method's name will not find its failures.
                return this.commonLibBL.IsVmproInstalled();
            }
            catch (Bralerio.AppServices.Exception.Exception exp)
            {                
                throw exp;
            }
            catch (System.Exception exp)
            {
                //To Identitfy the Exception Raised from where
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommonLibBL.ValidVmproUser()" + exp.Message, exp);
            }
        }

		/// <summary>
		/// This method is used to get the CompanyName
		/// </summary>
		public string GetCompanyName()
		{
			try
			{
				CreateBLInstance();
				return commonLibBL.GetCompanyName();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetCompanyName()" + sysExp.Message,sysExp);
			}
		}


		/// <summary>
		/// To Get LAST NAV DATE
		/// </summary>
		public DateTime GetLastNAVDate()
		{
			try
			{
				CreateBLInstance();
				// The result is a DateTime value, so it can never be null here. How a missing date
				// is represented is decided by the business logic.
				return commonLibBL.GetLastNAVDate();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.Mi.CommonLibBridge.GetLastNAVDate" + sysExp.Message,sysExp);
			}
		}


		public string GetBackupPath()
		{
			try
			{
				CreateBLInstance();
				return commonLibBL.GetBackupPath();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.Mi.CommonLibBridge.GetBackupPath" + sysExp.Message,sysExp);
			}
		}


		/// <returns>byte</returns>
		public byte GetBackupNoOfDays()
		{
			try
			{
				CreateBLInstance();
				// The byte result limits the value to 0 through 255.
				return commonLibBL.GetBackupNoOfDays();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.Mi.CommonLibBridge.GetBackupNoOfDays" + sysExp.Message,sysExp);
			}
		}
		/// <summary>
		/// Returns whether the product is a Joint Product
		/// </summary>
		/// <param name="productID">Product ID</param>
		/// <returns>bool</returns>
		public bool IsJointLifeAvailable(int productID)
		{
			try
			{
				CreateBLInstance();
				return commonLibBL.IsJointLifeAvailable(productID);
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.Mi.CommonLibBridge.IsJointLifeAvailable" + sysExp.Message,sysExp);
			}
		}


		/// <summary>
		/// Method returns the policy key from the temp table for the insurer and new policy no
		/// </summary>
		public int GetPolicyKey(int insurerID,string policyNo)
		{
			try
			{
				CreateBLInstance();
				// Both the insurer and the policy number are needed to pick the key. They are
				// forwarded unchanged.
				return commonLibBL.GetPolicyKey(insurerID,policyNo);
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.Mi.CommonLibBridge.GetPolicyKey" + sysExp.Message,sysExp);
			}
		}

		/// <summary>
		/// To Get LAST UPATED NAV DATE
		/// </summary>
		public DateTime GetLastUpdatedNAVDate()
		{
			try
			{
				CreateBLInstance();
				return commonLibBL.GetLastUpdatedNAVDate();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.Mi.CommonLibBridge.GetMaxNAVAsOnDate" + sysExp.Message,sysExp);
			}
		}

		/// <summary>
		/// To check whether Commission Rate defined for the Agency, Company, & Product Type
		/// </summary>
		public bool IsCommissionRateExist(DataRow masterRow)
		{
			try
			{
				CreateBLInstance();
				// The DataRow is passed by reference, so the business logic reads the caller's
				// live row and not a snapshot.
				return commonLibBL.IsCommissionRateExist(masterRow);
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.Mi.CommonLibBridge.IsCommissionRateExist" + sysExp.Message,sysExp);
			}
		}

        public void SaveSchemeData(string scheInfo, string otheInfo, LicenseType licenseType)
        {
            try
            {
                CreateBLInstance();
                // This method returns nothing. Success is shown only by the absence of an
                // exception.
                this.commonLibBL.SaveSchemeData(scheInfo, otheInfo, licenseType);
            }
            catch (Bralerio.AppServices.Exception.Exception exp)
            {
                //To rethrow the exception
                throw exp;
            }
            catch (System.Exception exp)
            {
                //To Identitfy the Exception Raised from where
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommonLibBL.SaveSchemeData()" + exp.Message, exp);
            }
        }


        public System.Data.DataRow GetSchemeData(int schemeId)
        {
            try
            {
                CreateBLInstance();
                // This overload looks up scheme data by numeric id. The overload below takes a
                // scheme information string instead.
                return this.commonLibBL.GetSchemeData(schemeId);
            }
            catch (Bralerio.AppServices.Exception.Exception exp)
            {
                //To rethrow the exception
                throw exp;
            }
            catch (System.Exception exp)
            {
                //To Identitfy the Exception Raised from where
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommonLibBidge.GetSchemeData()" + exp.Message, exp);
            }
        }

        public System.Data.DataRow GetSchemeData(string scheInfo)
        {
            try
            {
                CreateBLInstance();
                // This is the string-keyed counterpart of the overload above, and it forwards in
                // the same way.
                return this.commonLibBL.GetSchemeData(scheInfo);
            }
            catch (Bralerio.AppServices.Exception.Exception exp)
            {
                //To rethrow the exception
                throw exp;
            }
            catch (System.Exception exp)
            {
                //To Identitfy the Exception Raised from where
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommonLibBridge.GetSchemeData()" + exp.Message, exp);
            }
        }

        public bool TakeDataBackup()
        {
            // From here through GetGroupName there is no handler. Exceptions from the business
            // logic reach the caller unchanged, apart from failures in CreateBLInstance, which
            // that method wraps itself.
            this.CreateBLInstance();
            return this.commonLibBL.TakeDataBackup();
        }

        public bool IsPoliExistForInsu( int InsuID)
        {
            this.CreateBLInstance();
            // This overload checks by insurer alone. The next one also narrows the check to a
            // policy number.
            return this.commonLibBL.IsPoliExistForInsu(InsuID);
        }

        public bool IsPoliExistForInsu(string policyNo, int insuID)
        {
            this.CreateBLInstance();
            return this.commonLibBL.IsPoliExistForInsu(policyNo, insuID);        
        }

        public DataTable GetLICSurvivalBenefits(DateTime startDate, DateTime endDate, string strVMProAgency, string poliStatCode, DataTable dtMembers, DataTable dtMatuBeneMemb)
        {
            this.CreateBLInstance();
            // Both DataTables are passed by reference and forwarded unchanged, along with the date
            // range, agency string and status code.
            return this.commonLibBL.GetLICSurvivalBenefits(startDate, endDate, strVMProAgency, poliStatCode, dtMembers, dtMatuBeneMemb);            
        }

        public DataTable GetLICMaturityBeneficiaryMembers(DateTime startDate, DateTime endDate, string strVMProAgency, string poliStatCode,DataTable dtMembers)
        {
            CreateBLInstance();
            return this.commonLibBL.GetLICMaturityBeneficiaryMembers(startDate, endDate, strVMProAgency, poliStatCode, dtMembers);
        }

        public DataTable GetMembLICPolicies(DataTable dtMembers)
        {
            CreateBLInstance();
            return this.commonLibBL.GetMembLICPolicies(dtMembers);
        }

        public DataTable GetGroupMembersTable(DataView dvGroups, DataView dvMembers)
        {
            CreateBLInstance();
            return this.commonLibBL.GetGroupMembersTable(dvGroups,dvMembers);
        }

        public string CreateTempTable(System.Data.IDbConnection conn, string tableName, DataView viewID, string[] columnName)
        {
            CreateBLInstance();
            // The caller's open connection is used as given. This bridge neither opens nor closes
            // it, so its lifetime stays with the caller.
            return this.commonLibBL.CreateTempTable(conn, tableName, viewID,columnName);
        }

        public int GetHeadMembId(string groupCode)
        {
            this.CreateBLInstance();
            return this.commonLibBL.GetHeadMembId(groupCode);
        }

        public int GetCommBillId(string billCode, int agenID)
        {
            this.CreateBLInstance();
            return this.commonLibBL.GetCommBillId(billCode,agenID);
        }

        public string GetGroupName(string groupCode)
        {
            this.CreateBLInstance();
            return this.commonLibBL.GetGroupName(groupCode);
        }

        public bool HideSMSAndPortfolioMenu(bool hide)
        {
            try
            {
                CreateBLInstance();
                return this.commonLibBL.HideSMSAndPortfolioMenu(hide);

            }
            catch
            {
                // A bare throw rethrows the same exception object and keeps its original stack
                // trace. Since nothing else happens here, the method behaves exactly as if there
                // were no try block.
                throw;
            }
        }

        public bool HideSMSMenu(bool hide)
        {
            try
            {
                CreateBLInstance();
                return this.commonLibBL.HideSMSMenu(hide);

            }
            catch
            {
                throw;
            }
        }

        public void HidePortFolioMenu(bool hide)
        {
            try
            {
                CreateBLInstance();
                this.commonLibBL.HidePortFolioMenu(hide);
            }
            catch
            {
                throw;
            }
        }

        public bool IsPremDepoOrRecordUpdated(int PoliKey)
        {
            this.CreateBLInstance();
            // From here through IsReportScheduleIntimation the methods again have no handler, so
            // business-logic exceptions propagate unchanged.
            return this.commonLibBL.IsPremDepoOrRecordUpdated(PoliKey);
        }
        public object GetPolicyLastPremDepoDueDate(int PoliKey)
        {
            this.CreateBLInstance();
            return this.commonLibBL.GetPolicyLastPremDepoDueDate(PoliKey);
        }

        public bool IsDemoOverFlow()
        {
            CreateBLInstance();
            return commonLibBL.IsDemoOverFlow();
        }

        public DataTable GetProductCategory(int productId)
        {
            CreateBLInstance();
            return commonLibBL.GetProductCategory(productId);
        }


        public bool IsReportScheduleIntimation(int scheduleConfID)
        {
            CreateBLInstance();
            return commonLibBL.IsReportScheduleIntimation(scheduleConfID);        
        }

        public double GetXIRR(int insuID, int poliKey, int fundID, double marketValue,bool showVMProData)
        {
            // This local has the same name as the field and hides it, so the cached instance is
            // neither used nor set here. Each call builds its own CommonLibBL over the same data
            // library.
            CommonLibBL commonLibBL = null;
            try
            {
                commonLibBL = new CommonLibBL(this.dataLibrary);

                return commonLibBL.GetXIRR( insuID,  poliKey,  fundID,  marketValue,  showVMProData);
                
            }
            catch
            {
                throw;
            }
            finally
            {
                // Clearing the local only drops this method's reference. Nothing is disposed or
                // closed, and since the value was never stored elsewhere, the object can be
                // collected once the call returns.
                commonLibBL =  null;
            }
        }

        public double GetXIRR(int insuID, int poliKey, int fundID, double marketValue,bool showVMProData, DateTime tillDate)
        {
            CommonLibBL commonLibBL = null;
            try
            {
                commonLibBL = new CommonLibBL(this.dataLibrary);

                // This overload is the same as the one above, plus a tillDate limit that is
                // forwarded as the last argument.
                return commonLibBL.GetXIRR(insuID, poliKey, fundID, marketValue,showVMProData, tillDate);

            }
            catch
            {
                throw;
            }
            finally
            {
                commonLibBL = null;
            }
        }

        public double GetXIRR(int groupMemberID, double marketValue, XIRRType isGroupMemeberXIRR,bool showVMProData)
        {

            CommonLibBL commonLibBL = null;
            try
            {
                commonLibBL = new CommonLibBL(this.dataLibrary);

                // This overload works on a group member id with an XIRRType selector in place of
                // insurer, policy and fund ids.
                return commonLibBL.GetXIRR(groupMemberID,  marketValue,  isGroupMemeberXIRR, showVMProData);

            }
            catch
            {
                throw;
            }
            finally
            {
                commonLibBL = null;
            }
        }

        public double GetXIRR(int groupMemberID, double marketValue, XIRRType isGroupMemeberXIRR,bool showVMProData, DateTime tillDate)
        {

            CommonLibBL commonLibBL = null;
            try
            {
                commonLibBL = new CommonLibBL(this.dataLibrary);

                // This is the group-member overload with a tillDate, again forwarded last.
                return commonLibBL.GetXIRR(groupMemberID, marketValue, isGroupMemeberXIRR, showVMProData, tillDate);

            }
            catch
            {
                throw;
            }
            finally
            {
                commonLibBL = null;
            }
        }

        public DataTable GetCashOutTillDate(long poliKey, bool isVMProPolicy, DateTime tillDate)
        {
            CommonLibBL commonLibBL = null;
            try
            {
                commonLibBL = new CommonLibBL(this.dataLibrary);

                // The policy key here is a long, while the other methods in this class take policy
                // keys as int.
                return commonLibBL.GetCashOutTillDate(poliKey, isVMProPolicy, tillDate);

            }
            catch
            {
                throw;
            }
            finally
            {
                commonLibBL = null;
            }
        }
        
        public string[] GetLicenceKeySerialCode(object licenceApplication)
        {
            CommonLibBL commonLibBL = null;
            try
            {
                commonLibBL = new CommonLibBL(this.dataLibrary);

                // The licence application is forwarded as an untyped object. Its expected runtime
                // type is decided by the business logic.
                return commonLibBL.GetLicenceKeySerialCode(licenceApplication);

            }
            catch
            {
                throw;
            }
            finally
            {
                commonLibBL = null;
            }
        }

        public bool SaveTempScheduleConfig(string tempScheduleConfig, int scheduleId)
        {
            CommonLibBL commonLibBL = null;
            try
            {
                commonLibBL = new CommonLibBL(this.dataLibrary);

                // The schedule configuration text and id are forwarded as given. The bool result
                // comes straight from the business logic.
                return commonLibBL.SaveTempScheduleConfig(tempScheduleConfig, scheduleId);

            }
            catch
            {
                throw;
            }
            finally
            {
                commonLibBL = null;
            }
        }

        public void ShowHideCustomerLoginMenu(bool showCustomerLogin)
        {
            CommonLibBL commonLibBL = null;
            try
            {
                commonLibBL = new CommonLibBL(this.dataLibrary);

                // This is the last method that builds a per-call instance. The methods after it
                // return to the cached field through CreateBLInstance.
                commonLibBL.ShowHideCustomerLoginMenu(showCustomerLogin);
            }
            catch
            {
                throw;
            }
            finally
            {
                commonLibBL = null;
            }
        }

        /// <summary>
		/// Creates a CommonLibBL Instance
		/// </summary>
		private void CreateBLInstance()
		{
			try
			{
				// The instance is built only when the field is null, so repeated calls reuse one
				// object. If the constructor throws, the field stays null and the next call tries
				// again.
				if (commonLibBL==null)
				{
				
					commonLibBL = new CommonLibBL(dataLibrary);
				}
			}
			catch(System.Exception exp)
			{
				// This handler catches every exception, including application exceptions, and
				// wraps it with the location prefix followed directly by the original message. The
				// original is kept as the inner exception.
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.CreateBLInstance() " + exp.Message,exp);

			}
		}

		public bool ClearDEForm()
		{

			try
			{
				CreateBLInstance();
				return commonLibBL.ClearDEForm();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.Mi.CommonLibBridge.ClearDEForm" + sysExp.Message,sysExp);
			}
		
		}

		public int IsPremDepoEntryExist(DataRow masterRow)
		{

			try
			{
				CreateBLInstance();
				// An int is returned rather than a bool. Its meaning is set by the business logic.
				return commonLibBL.IsPremDepoEntryExist(masterRow);
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.Mi.CommonLibBridge.IsPremDepoEntryExist" + sysExp.Message,sysExp);
			}
		
		}

		public DataTable GetAgencyData()
		{
			try
			{
				CreateBLInstance();
				return commonLibBL.GetAgencyData();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.Mi.CommonLibBridge.GetAgencyData" + sysExp.Message,sysExp);
			}
		}

		public DataSet GetTheme()
		{
			try
			{
				CreateBLInstance();
				// Unlike the other lookups here, this one returns a whole DataSet rather than a
				// single table.
				return commonLibBL.GetTheme();
			}
			catch(Bralerio.AppServices.Exception.Exception appExp)
			{
				throw appExp;
			}
			catch(SystemException sysExp)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.MediatorBridge.VMGold.MI.CommonLibBridge.GetTheme" + sysExp.Message,sysExp);
			}
		}

		public DataRow GetCustomerAddressing(int membID)
		{
            try
            {
                CreateBLInstance();
                // The bare rethrow keeps the original exception and its stack trace, so this
                // method adds no wrapping.
                return commonLibBL.GetCustomerAddressing(membID);
            }
            catch
            {
                throw;
            }
		}


		/// <summary>
		/// This method is used to get Function ID Strings for the flash Applications
		/// </summary>
		public string GetFlashFilesString(int miApplTypeID)
		{
			try
			{
				CreateBLInstance();
				// The application type id is forwarded unchanged, and the resulting string is
				// returned as built by the business logic.
				return commonLibBL.GetFlashFilesString(miApplTypeID);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// This method is used to update the last import date to master_structures after import is completed
		/// </summary>
		/// <param name="structureID">Mater_Struchure id</param>
		/// <param name="lastImportDate">file last imported date</param>
		public bool UpdateLastImportDate(int structureID,DateTime lastImportDate)
		{
			try
			{
				CreateBLInstance();
				// The structure id and date are forwarded as given. The bool result comes straight
				// from the business logic.
				return commonLibBL.UpdateLastImportDate(structureID,lastImportDate);
			}
			catch
			{
				throw;
			}
		}

    }
}
