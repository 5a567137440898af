/*
 * Runs the licence checks through the native wrapper and turns any failure into an
 * InvalidOperationException. VerifyProtection runs the protection check, then the developer ID
 * check, then the feature check, and the first failure stops the rest; m_ReturnCode holds the
 * status of the latest native call. GetFeatures also sets m_CheckVersion by comparing a version
 * read from a text file with this assembly's version.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;

namespace UtilitiesLib.CopyMinder
{
    public class ProtectionCheck
    {
        private static ProtectionCheck s_Instance = null;

        private int m_ReturnCode;
        private int m_CMFeature;
        private bool m_CheckVersion;

        // Singleton Pattern
        public static ProtectionCheck Instance
        {
            get
            {
                // Created on first access and kept for the rest of the process.
                if (s_Instance == null) s_Instance = new ProtectionCheck();
                return s_Instance;
            }
        }

        private ProtectionCheck()
        {
            //Set return code
            m_ReturnCode = 0;
        }

        public void VerifyProtection()
        {
            CheckProtection();
            GetDeveloperID();
            GetFeatures();
        }

        private void CheckProtection()
        {
            m_ReturnCode = CopyMinder.CM_CheckProtection(CopyMinder.CheckProtectionOptions.CopyMinderDefault);

            if (m_ReturnCode != 0)
            {
                ThrowException(CopyMinder.ErrorText(m_ReturnCode), "CheckProtection", 6);
            }
        }


        private void GetDeveloperID()
        {
            StringBuilder strDeveloperID = new StringBuilder();

            strDeveloperID.Capacity = 7; //7 Byte Developer ID

            m_ReturnCode = CopyMinder.CM_GetDid(strDeveloperID);

            if (m_ReturnCode != 0)
            {
                ThrowException(CopyMinder.ErrorText(m_ReturnCode), "GetDeveloperID", 4);
            }

            //Compare to YL
            string hash = strDeveloperID.ToString().ToLower();

            // The ID is lowered before comparison, so the check ignores case.
            if (hash != "yl")
            {
                ThrowException("Incorrect Developer ID. Please contact support", "GetDeveloperID", 5);
            }
        }

        private void GetFeatures()
        {
            m_ReturnCode = CopyMinder.CM_GetFeatures(ref m_CMFeature);

            if (m_ReturnCode != 0)
            {
                ThrowException(CopyMinder.ErrorText(m_ReturnCode), "GetFeatures", 1);
            }


            int counter = 0;
            
            try
            {
                if (m_CMFeature != 0)
                {
                    string[] folder = Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.');

                    int featureCounter = 0;
                    featureCounter = m_CMFeature - 2011;
                    // Keeps the low 12 bits of the feature value before subtracting; for example
                    // 6139 & 4095 = 2043, giving 32.
                    featureCounter = (m_CMFeature & 4095) - 2011;

                    // Read file containing major/minor version information
                    StreamReader sr = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\temp.txt");

                    System.Version CopyMinderVersion = new System.Version(sr.ReadLine());

                    if (CopyMinderVersion > Assembly.GetExecutingAssembly().GetName().Version && featureCounter >= Convert.ToInt32(CopyMinderVersion.Minor))
                    {
                        m_CheckVersion = true;
                    }
                    else
                    {
                        m_CheckVersion = false;
                    }
                    
                    sr.Close();
                }
            }
            catch (Exception e)
            {
                // Any failure here, including a missing file, is rethrown with error code 3, and
                // counter is still 0 in the message.
                ThrowException(e.Message + " Counter=" + counter, "GetFeatures", 3);
            }
        }


        private void ThrowException(string message, string methodName, int errorcode)
        {
            // The code is padded to five digits, so errorcode 6 from CheckProtection gives
            // "-ErrorCode-00006 CheckProtection Failed", followed by the message on the next line.
            string message2 = String.Format("Invalid Operation Exception -ErrorCode-{0:00000} {1} Failed\n{2}",
                errorcode, methodName, message);

            throw new InvalidOperationException(message2);
        }
    }
}
