/*
 * Formats event dates as relative days, supplies the option lists for the connection-method and
 * XML-reset choices, and performs an XML reset. ResetXml dispatches on the chosen mode. One mode
 * deletes the current user's cached data; the other writes a timestamp file into the add-on's
 * install folder, found through SystemInformationController.
 */
using System;
using System.Collections.Generic;
using RendaTo.Model;
using System.IO;
using Microsoft.Win32;

namespace RendaTo.Control
{
    public class OverviewController
    {
        /// <summary>
        /// Turns an event date into text by calendar days, so yesterday 10:00 shows as "Yesterday".
        /// A date of tomorrow gives "-1 Days ago".
        /// </summary>
        public string NumberOfDaysAgo(DateTime date, string time)
        {
            DateTime today = DateTime.Today;
            // Only the date parts are subtracted, so the time of day never changes the count. An
            // event three calendar days back gives "3 Days ago (time)". The time argument is shown
            // as given and is not checked.
            int res = (int)(today.Date - date.Date).TotalDays;

            switch (res)
            {
                case 0:
                    return $"Today ({time})";
                case 1:
                    return $"Yesterday ({time})";
                default:
                    return $"{res} Days ago ({time})";
            }
        }

        /// <summary>
        /// Builds a new list on every call, with ActiveSelection false on each entry. Current-user
        /// entries and the default Cookie entry are paired with UserFolder, and all-user entries
        /// with AddOnFolder.
        /// </summary>
        public List<DiApiConnectionMethodModel> GetValidValuesDiApiConnectionMethod()
        {
            return new List<DiApiConnectionMethodModel>
            {
                new DiApiConnectionMethodModel(DiApiConnectionMethod.Cookie, "Default", FileLocation.UserFolder),
                new DiApiConnectionMethodModel(DiApiConnectionMethod.ApplicationGetCompany, "Application Get Company - Current User", FileLocation.UserFolder),
                new DiApiConnectionMethodModel(DiApiConnectionMethod.ApplicationGetCompany, "ApplicationGetCompany - All Users", FileLocation.AddOnFolder),
                new DiApiConnectionMethodModel(DiApiConnectionMethod.CompanySetApplication, "Company Set Application - Current User", FileLocation.UserFolder),
                new DiApiConnectionMethodModel(DiApiConnectionMethod.CompanySetApplication, "CompanySetApplication - All Users ", FileLocation.AddOnFolder)
            };  
        }
        
        public List<ResetXmlModel> GetValidValuesResetXml()
        {
            return new List<ResetXmlModel>
            {
                new ResetXmlModel("Current User", ResetXmlMode.CurrentUser),
                new ResetXmlModel("All Users", ResetXmlMode.AllUsers)
            };
        }

        /// <summary>
        /// A mode without a case throws ArgumentOutOfRangeException rather than doing nothing.
        /// </summary>
        public void ResetXml(ResetXmlMode resetXmlMode, AvaliableAddonsModel addon)
        {
            switch (resetXmlMode)
            {
                case ResetXmlMode.CurrentUser:
                    ResetXmlForCurrentUser(addon);
                    break;
                case ResetXmlMode.AllUsers:
                    ResetXmlForAllUsers(addon);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(resetXmlMode), resetXmlMode, null);
            }
        }

        private static void ResetXmlForAllUsers(AvaliableAddonsModel addon)
        { 
            var systemInformationController = new SystemInformationController();
            // An empty result means no registry entry was found. In that case nothing is written
            // and no message appears.
            var addonLocation = systemInformationController.GetAddonLocation(addon.AddonId);

            if (!string.IsNullOrWhiteSpace(addonLocation))
            {
                // The file is overwritten, not appended to, with the current UTC time as
                // yyyyMMdd_HHmmss.
                using (StreamWriter outputFile = new StreamWriter(Path.Combine(addonLocation + "\\Timestamp.ini"), false))
                {
                    outputFile.WriteLine(DateTime.UtcNow.ToString("yyyyMMdd_HHmmss"));
                }
                
                System.Windows.Forms.MessageBox.Show($"All Users need to restart SAP Business One, before the XMl reset will take effect", "Restart SAP Business One");
            }
        }

        private void ResetXmlForCurrentUser(AvaliableAddonsModel addon)
        {
            var xmlCachedFolderPath = addon.FolderPath + @"\CachedData";
            
            if (Directory.Exists(xmlCachedFolderPath))
            {
                // The recursive delete removes the whole CachedData folder with its contents. When
                // the folder is missing, nothing happens.
                Directory.Delete(xmlCachedFolderPath, true);
            } 
        }
    }
}
