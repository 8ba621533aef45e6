/*
 * Builds a differential-characteristics XML file for one device by filling a template with
 * setting-group values and with fault records read from the device. CreateLDToolFile loads the
 * template and overwrites the operate and section values of setting groups 1 to 6 from the
 * parameter data server. It then opens a communication session, finds how many fault records to
 * fetch, and for each record fills a model FaultRecord node and appends a copy. Two characters of
 * the OrderCode property choose the record count, how records are addressed and which values are
 * read per record. The result is saved under PCMDataLocation and its path returned, or null when a
 * device write or read fails after the record count is known.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using System.Xml;
using System.IO;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Globalization;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Tools.LCT;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    public partial class TigerObject : GlobalizedObject, Tiger.IPropertyDescriptorBroker
    {
        #region CreateLDToolFile

        /// <summary>
        /// The template at fileLocation is only read; all edits happen in memory and go to a new
        /// file. Returns the saved path. Returns null, after showing a message box, when a device
        /// write or read fails past the record-count step. Throws if the template cannot be loaded,
        /// if OrderCode is too short for the Substring calls, or if the record count cannot be
        /// read.
        /// </summary>
        private string CreateLDToolFile(string fileLocation, PCMInterfaces.IPCMNavigatorStructureObject iednso)
        {
            List<PCMInterfaces.Data.ParameterDataServer.IEditedParameter> editedParameters = new List<DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IEditedParameter>();

            // Holds the template for the whole method. Setting groups and fault records are edited
            // in place in this one document, which is saved at the end.
            XmlDocument doc = new XmlDocument();
            XmlNodeList xmlList = null;

            // Format provider used both to write settings and to parse and write fault values, so
            // the output always uses a point as decimal separator whatever the current culture.
            // Fault values are rounded by the custom "0.###" format itself, for example 12.3456
            // becomes "12.346".
            NumberFormatInfo decimalPoint = new NumberFormatInfo();
            decimalPoint.NumberDecimalSeparator = ".";
            decimalPoint.NumberGroupSeparator = ",";
            decimalPoint.NumberDecimalDigits = 3;

            // Scratch value that holds one parsed fault reading between parsing and scaling.
            double tempStore;

            // Single characters of the OrderCode text: index 17 becomes variant and index 2
            // becomes version. The text needs at least 18 characters, or Substring throws before
            // any work is done. Together these two characters pick the record count, the
            // addressing of records and the names read per record.
            string variant = ((string)iednso.Dso.GetPropertyValue("OrderCode")).Substring(17, 1);
            string version = ((string)iednso.Dso.GetPropertyValue("OrderCode")).Substring(2, 1);


            // The numeric argument rises as the method advances: 1 and 2 here, 8 to 42 for the
            // setting groups, 49 and then 40 to 90 for fault records, and 95 and 100 at the end.
            RE_615Object_OnProgressMessage(this, resourceManager.GetString("LoadingTargetFile_message"), 1);
            // Load throws on a missing or malformed file, and the exception leaves the method
            // before any communication session is opened.
            doc.Load(fileLocation);

            // Setting values are taken through this service. The communication session with the
            // device is opened only later, for the fault records.
            PCMInterfaces.Data.ParameterDataServer.IParameterDataServer parameterServer =
                    (PCMInterfaces.Data.ParameterDataServer.IParameterDataServer)
                    iednso.Kernel.GetServiceTool("ParameterDataServer");

            // Each SettingGroup element is matched by its Name attribute, compared ignoring case,
            // so "setting group 1" also matches. Groups with any other name are left untouched and
            // appear in the output as the template had them.
            xmlList = doc.SelectNodes("/RED615Tool/SettingGroups/SettingGroup");

            // Reported once before the groups are searched; each matched group then reports its
            // own step from 8 to 42.
            RE_615Object_OnProgressMessage(this, resourceManager.GetString("GettingSettingGroups_message"), 2);
            foreach (XmlNode node1 in xmlList)
            {


                // Groups 1 to 6 differ only in the _SG_n suffix of the parameter names and in the
                // progress value. A change to the mapping in one branch has to be repeated in the
                // other five to keep the groups alike.
                if (node1.Attributes != null && string.Compare(node1.Attributes["Name"].Value, "Setting group 1", true) == 0)
                {
                    RE_615Object_OnProgressMessage(this, resourceManager.GetString("GettingSettingGroup_1_message"), 8);

                    // ChildNodes holds every child of the group, so a comment or any other
                    // non-element child also ends in the default case below.
                    foreach (XmlNode node2 in node1.ChildNodes)
                    {
                        switch (node2.Name)
                        {
                            case "HighOperateValue":
                                // Written with a point, as the fault record values further down
                                // are, whatever the current culture.
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.HiSet.setVal_SG_1", true).GetValue(), decimalPoint);
                                break;
                            case "LowOperateValue":
                                // Each value is assigned through InnerXml, so the converted text
                                // replaces whatever the template held in that element.
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.LoSet.setVal_SG_1", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection1":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn1.setMag.f_SG_1", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.SpeScn2.setMag.f_SG_1", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn2.setMag.f_SG_1", true).GetValue(), decimalPoint);
                                break;
                            // SlopeSection3 is mapped to no parameter here; its template value is
                            // kept unchanged.
                            case "SlopeSection3":
                                break;
                            // An unknown element name is reported through a PCMToolMessage with
                            // Category.Exception and the loop goes on with the next child; nothing
                            // is thrown and the element keeps its text.
                            default:
                                new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                break;
                        }
                    }
                     
                    
                }
                else if (node1.Attributes != null && string.Compare(node1.Attributes["Name"].Value, "Setting group 2", true) == 0)
                {
                    // Same element-to-parameter mapping as group 1, using the _SG_2 parameters.
                    RE_615Object_OnProgressMessage(this, resourceManager.GetString("GettingSettingGroup_2_message"), 16);

                    foreach (XmlNode node2 in node1.ChildNodes)
                    {
                        switch (node2.Name)
                        {
                            case "HighOperateValue":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.HiSet.setVal_SG_2", true).GetValue(), decimalPoint);
                                break;
                            case "LowOperateValue":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.LoSet.setVal_SG_2", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection1":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn1.setMag.f_SG_2", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.SpeScn2.setMag.f_SG_2", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn2.setMag.f_SG_2", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection3":
                                break;
                            default:
                                new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                break;
                        }
                    }
                }
                else if (node1.Attributes != null && string.Compare(node1.Attributes["Name"].Value, "Setting group 3", true) == 0)
                {
                    RE_615Object_OnProgressMessage(this, resourceManager.GetString("GettingSettingGroup_3_message"), 24);

                    foreach (XmlNode node2 in node1.ChildNodes)
                    {
                        switch (node2.Name)
                        {
                            case "HighOperateValue":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.HiSet.setVal_SG_3", true).GetValue(), decimalPoint);
                                break;
                            case "LowOperateValue":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.LoSet.setVal_SG_3", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection1":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn1.setMag.f_SG_3", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.SpeScn2.setMag.f_SG_3", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn2.setMag.f_SG_3", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection3":
                                break;
                            default:
                                new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                break;
                        }
                    }
                }
                else if (node1.Attributes != null && string.Compare(node1.Attributes["Name"].Value, "Setting group 4", true) == 0)
                {
                    RE_615Object_OnProgressMessage(this, resourceManager.GetString("GettingSettingGroup_4_message"), 30);

                    foreach (XmlNode node2 in node1.ChildNodes)
                    {
                        switch (node2.Name)
                        {
                            case "HighOperateValue":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.HiSet.setVal_SG_4", true).GetValue(), decimalPoint);
                                break;
                            case "LowOperateValue":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.LoSet.setVal_SG_4", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection1":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn1.setMag.f_SG_4", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.SpeScn2.setMag.f_SG_4", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn2.setMag.f_SG_4", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection3":
                                break;
                            default:
                                new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                break;
                        }
                    }
                }
                else if (node1.Attributes != null && string.Compare(node1.Attributes["Name"].Value, "Setting group 5", true) == 0)
                {
                    RE_615Object_OnProgressMessage(this, resourceManager.GetString("GettingSettingGroup_5_message"), 36);

                    foreach (XmlNode node2 in node1.ChildNodes)
                    {
                        switch (node2.Name)
                        {
                            case "HighOperateValue":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.HiSet.setVal_SG_5", true).GetValue(), decimalPoint);
                                break;
                            case "LowOperateValue":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.LoSet.setVal_SG_5", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection1":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn1.setMag.f_SG_5", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.SpeScn2.setMag.f_SG_5", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn2.setMag.f_SG_5", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection3":
                                break;
                            default:
                                new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                break;
                        }
                    }
                }
                else if (node1.Attributes != null && string.Compare(node1.Attributes["Name"].Value, "Setting group 6", true) == 0)
                {
                    RE_615Object_OnProgressMessage(this, resourceManager.GetString("GettingSettingGroup_6_message"), 42);

                    foreach (XmlNode node2 in node1.ChildNodes)
                    {
                        switch (node2.Name)
                        {
                            case "HighOperateValue":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.HiSet.setVal_SG_6", true).GetValue(), decimalPoint);
                                break;
                            case "LowOperateValue":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.LoSet.setVal_SG_6", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection1":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn1.setMag.f_SG_6", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.SpeScn2.setMag.f_SG_6", true).GetValue(), decimalPoint);
                                break;
                            case "EndSection2":
                                node2.InnerXml = Convert.ToString(parameterServer.GetEditedParameter(iednso, "LD0.MPDIF1.EndScn2.setMag.f_SG_6", true).GetValue(), decimalPoint);
                                break;
                            case "SlopeSection3":
                                break;
                            default:
                                new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                break;
                        }
                    }
                }

            }

            // From here on the device is contacted. The FaultRecords element of the template is
            // emptied and rebuilt with one copy of the model record for each record read.
            RE_615Object_OnProgressMessage(this, resourceManager.GetString("GettingFaultRecord_message"), 49);
            xmlList = doc.SelectNodes("/RED615Tool/FaultRecords/FaultRecord");

            // The template must hold at least one FaultRecord. The first one is kept as the model,
            // and its child layout decides which values are written for every record.
            XmlNode parentNode = xmlList[0].ParentNode;
            XmlNode modelNode = xmlList[0];
            // RemoveAll clears all children and attributes of FaultRecords, the model included.
            // modelNode stays usable as a detached node and is filled and cloned in the loop. If
            // no record is read, the saved file has an empty FaultRecords element.
            parentNode.RemoveAll();


            #region  FaultRecordFromChannel
            // numberOfRecords is the upper bound of selectable records and
            // numberOfRecordsAvailableInIED the count to read. The try below assigns both before
            // they are used.
            int numberOfRecords = 32;
            int numberOfRecordsAvailableInIED = 0;


            // Each handled exit from here on calls EndSession before it returns or throws.
            CommunicationHelper communicationWrapper = new CommunicationHelper();
            communicationWrapper.BeginSession(iednso);
            try
            {
                // Units other than version D with variant A, B or C report their counts:
                // OpCnt.stVal gives how many records exist and SelRow.maxVal the largest
                // selectable row. For example version "D" with variant "B" takes the fixed branch
                // with four records, while version "C" with any variant reads both counts from the
                // device.
                if (!version.Equals("D") || !(variant.Equals("C") || variant.Equals("B") || variant.Equals("A")))
                {
                    List<string> parameterNames = new List<string>();
                    PCMInterfaces.Communication.PCMParameterDescription[] commRes = null;
                    parameterNames.Add("LD0.FLTMSTA1.OpCnt.stVal");
                    parameterNames.Add("LD0.FLTMSTA1.SelRow.maxVal");
                    // Results come back in the order the names were added, so commRes[0] is the
                    // record count and commRes[1] the maximum. The same 5 is passed to every read
                    // and write in this method.
                    commRes = communicationWrapper.ReadParameter(iednso, parameterNames, 5);
                    numberOfRecordsAvailableInIED = Convert.ToInt32(commRes[0].Value);
                    numberOfRecords = Convert.ToInt32(commRes[1].Value);
                    // Clamps the count to the maximum. Example: OpCnt 40 with maxVal 32 gives 32
                    // records to read; OpCnt 3 with maxVal 32 gives 3.
                    if (numberOfRecordsAvailableInIED > numberOfRecords)
                    {
                        numberOfRecordsAvailableInIED = numberOfRecords;
                    }
                }
                else
                {
                    numberOfRecords = 4;
                    numberOfRecordsAvailableInIED = 4;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with its stack trace, the session is ended, and the
                // exception is thrown again to the caller. No null is returned on this path.
                new PCMToolMessage("Failed to get number of fault records! " + ex.Message + " " + ex.StackTrace, Category.Exception);
                communicationWrapper.EndSession();
                throw ex;
            }

            // countFaultRecords drives the loop. With zero records the loop body never runs, so
            // the division by numberOfRecords inside it is never reached with a zero divisor.
            int countFaultRecords = numberOfRecordsAvailableInIED;
            if (countFaultRecords > numberOfRecords) { countFaultRecords = numberOfRecords; }
            PCMInterfaces.Communication.PCMParameterDescription PCMpar1;
            List<PCMInterfaces.Communication.PCMParameterDescription> writeList1;
            try
            {
                //Turn on editing rights
                // Editing rights are turned on before any record is selected. Without this, the
                // row selection write in the loop below would not be accepted. If this write
                // fails, the session is ended and null is returned before any record is read.
                PCMpar1 = new PCMInterfaces.Communication.PCMParameterDescription("LD0.LLN0.SGCB.EditSG", 1);
                writeList1 = new List<PCMInterfaces.Communication.PCMParameterDescription>();
                writeList1.Add(PCMpar1);
                communicationWrapper.WriteParameter(iednso, writeList1, 5);
                writeList1.Clear();
            }
            catch (Exception ex)
            {
                // No record has been read yet, so returning null here leaves no file written. The
                // message box shows the device error text to the user.
                communicationWrapper.EndSession();
                communicationWrapper = null;
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return null;
            }

            // Names to read for one record, in a fixed order that the rd index mapping below
            // depends on. D/A units get 10 names: the time plus three values per phase. Other
            // units get 13 names: the time plus four values per phase. This first list uses
            // instance FLTMSTA1, and units that select rows read it unchanged for every record.
            List<string> temp = new List<string>();
            temp.Add("LD0.FLTMSTA" + 1 + ".OpCnt.t");
            if (version.Equals("D") && variant.Equals("A"))
            {
                temp.Add("LD0.FLTMSTA" + 1 + ".MaxDifA1.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MaxRstA1.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MinRstA1.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MaxDifA2.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MaxRstA2.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MinRstA2.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MaxDifA3.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MaxRstA3.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MinRstA3.mag.f");
            }
            else
            {
                temp.Add("LD0.FLTMSTA" + 1 + ".MxDifAClcA.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MxRstAClcA.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".DifAmpsA.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".RstAmpsA.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MxDifAClcB.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MxRstAClcB.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".DifAmpsB.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".RstAmpsB.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MxDifAClcC.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".MxRstAClcC.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".DifAmpsC.mag.f");
                temp.Add("LD0.FLTMSTA" + 1 + ".RstAmpsC.mag.f");
            }
            PCMInterfaces.Communication.PCMParameterDescription[] rd;
            // Records are numbered from 1, so i runs from 1 to countFaultRecords inclusive; for
            // example 3 records give i = 1, 2 and 3.
            for (int i = 1; i < countFaultRecords + 1; i++)
            {                
                try
                {
                    //select right record to read
                    if (version.Equals("D") && variant.Equals("A"))
                    {
                        // Version D variant A addresses each record by its own FLTMSTAi instance.
                        // The list is rebuilt with i, so no selection write is needed.
                        temp.Clear();
                        temp.Add("LD0.FLTMSTA" + i + ".OpCnt.t");
                        temp.Add("LD0.FLTMSTA" + i + ".MaxDifA1.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MaxRstA1.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MinRstA1.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MaxDifA2.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MaxRstA2.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MinRstA2.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MaxDifA3.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MaxRstA3.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MinRstA3.mag.f");
                    }
                    else if (version.Equals("D") && variant.Equals("C") || version.Equals("D") && variant.Equals("B"))
                    {
                        // Version D variants B and C also use one instance per record, but read
                        // the 13-name layout with four values per phase.
                        temp.Clear();
                        temp.Add("LD0.FLTMSTA" + i + ".OpCnt.t");
                        temp.Add("LD0.FLTMSTA" + i + ".MxDifAClcA.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MxRstAClcA.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".DifAmpsA.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".RstAmpsA.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MxDifAClcB.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MxRstAClcB.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".DifAmpsB.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".RstAmpsB.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MxDifAClcC.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".MxRstAClcC.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".DifAmpsC.mag.f");
                        temp.Add("LD0.FLTMSTA" + i + ".RstAmpsC.mag.f");
                    }
                    else
                    {
                        // Other units keep reading FLTMSTA1 and choose the record by writing i, as
                        // text, to its SelRow control. This relies on the editing rights turned on
                        // before the loop. For i = 3 the read that follows returns the values of
                        // row 3.
                        PCMpar1 = new PCMInterfaces.Communication.PCMParameterDescription("LD0.FLTMSTA" + 1 + ".SelRow.Oper.ctlVal", i.ToString());
                        writeList1 = new List<PCMInterfaces.Communication.PCMParameterDescription>();
                        writeList1.Add(PCMpar1);
                        communicationWrapper.WriteParameter(iednso, writeList1, 5);
                        writeList1.Clear();
                    }
                }
                catch (Exception ex)
                {
                    // On failure SetParameterAccess is called with the still-open session, then
                    // the error is shown, the session is ended and null is returned. Records
                    // already appended in memory are dropped because the document is not saved.
                    SetParameterAccess(communicationWrapper, iednso);
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    communicationWrapper.EndSession();
                    communicationWrapper = null;
                    return null;
                }
                rd = null;
                try
                {
                    // rd holds one value per name in temp, in the same order: rd[0] is the record
                    // time and the phase values follow as mapped in the switch below.
                    rd = communicationWrapper.ReadParameter(iednso, temp, 5);
                }
                catch (Exception ex)
                {
                    SetParameterAccess(communicationWrapper, iednso);
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    communicationWrapper.EndSession();
                    communicationWrapper = null;
                    return null;
                }

                // Progress for record i is 40 plus i times the integer quotient 50 /
                // numberOfRecords. With 4 records the step is 12, giving 52, 64, 76 and 88. With
                // 32 records the step is 1, giving 41 to 72. Above 50 records the step is 0 and
                // progress stays at 40.
                int progress = 40;
                progress = (50 / numberOfRecords);
                progress = (progress * i) + 40;
                RE_615Object_OnProgressMessage(this, resourceManager.GetString("GettingFaultRecord_message") + " " + i, progress);

                // The model node's children are overwritten in place for each record, and a deep
                // copy is appended afterwards. Children not written here keep the template's text,
                // or the text left from the previous record.
                foreach (XmlNode node1 in modelNode.ChildNodes)
                {
                    switch (node1.Name)
                    {
                        case "Time":
                            string time = rd[0].Value.ToString();
                            string[] dateHelp = null;
                            //Split recorded date and time
                            string date = "";
                            try
                            {
                                // The part before the first space is split on '.' and reversed
                                // into year-month-day followed by "T". The part after the space is
                                // split on '.', and its second piece is cut after two characters
                                // into "-xx:yy".
                                dateHelp = time.Split(' ')[0].Split('.');
                                date = dateHelp[2] + "-" + dateHelp[1] + "-" + dateHelp[0] + "T";
                                dateHelp = time.Split(' ')[1].Split('.');
                                // Example trace: "DD.MM.YYYY hh:mm:ss.abcd" becomes
                                // "YYYY-MM-DDThh:mm:ss-ab:cd".
                                date = date + dateHelp[0] + "-" + dateHelp[1].Substring(0, 2) + ":" + dateHelp[1].Substring(2);
                            }
                            catch (Exception ex)
                            {
                                // Text with too few parts makes the array indexing throw, and a
                                // second piece shorter than two characters makes Substring throw.
                                // Either error is reported and the fixed fallback text is written
                                // instead, so one malformed time does not stop the export.
                                new PCMToolMessage("IED had invalid datetime format in fault record. " + ex.Message, Category.Exception);
                                date = "2008-1-1T00:00:00-00:00";
                            }

                            node1.InnerXml = date;                            
                            break;
                        // Duration is never read from the device and keeps the text the model node
                        // already holds.
                        case "Duration":
                            break;
                        case "PhaseA":

                            // Which children are expected depends on the unit. D/A templates use
                            // MaxDiffCurrent, MaxBiasCurrent and MinBiasCurrent. Other units use
                            // MaxDiffCurrent, MaxBiasCurrent, DiffCurrent and BiasCurrent. A child
                            // from the other layout falls to the default case and keeps its old
                            // text.
                            foreach (XmlNode node2 in node1.ChildNodes)
                            {
                                if (version.Equals("D") && variant.Equals("A"))
                                {
                                    switch (node2.Name)
                                    {
                                        case "MaxDiffCurrent":
                                            // Each device value is parsed with a point as decimal
                                            // separator, multiplied by 100 and written with at
                                            // most three decimals and no trailing zeros: 0.123456
                                            // gives "12.346" and 1.5 gives "150".
                                            tempStore = Convert.ToDouble(rd[1].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "MaxBiasCurrent":
                                            tempStore = Convert.ToDouble(rd[2].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "MinBiasCurrent":
                                            tempStore = Convert.ToDouble(rd[3].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        default:
                                            new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                            break;
                                    }
                                }
                                else
                                {
                                    // For units other than D/A, phase A takes rd[1] to rd[4],
                                    // phase B rd[5] to rd[8] and phase C rd[9] to rd[12], matching
                                    // the 13-name list.
                                    switch (node2.Name)
                                    {
                                        case "MaxDiffCurrent":
                                            tempStore = Convert.ToDouble(rd[1].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "MaxBiasCurrent":
                                            tempStore = Convert.ToDouble(rd[2].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "DiffCurrent":
                                            tempStore = Convert.ToDouble(rd[3].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "BiasCurrent":
                                            tempStore = Convert.ToDouble(rd[4].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        default:
                                            new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                            break;
                                    }
                                }
                            }
                            break;
                        case "PhaseB":
                            foreach (XmlNode node2 in node1.ChildNodes)
                            {
                                if (version.Equals("D") && variant.Equals("A"))
                                {
                                    switch (node2.Name)
                                    {
                                        case "MaxDiffCurrent":
                                            // D/A phase B takes rd[4] to rd[6] and phase C rd[7]
                                            // to rd[9], matching the 10-name list. Reordering or
                                            // extending temp shifts every one of these indexes.
                                            tempStore = Convert.ToDouble(rd[4].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "MaxBiasCurrent":
                                            tempStore = Convert.ToDouble(rd[5].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "MinBiasCurrent":
                                            tempStore = Convert.ToDouble(rd[6].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        default:
                                            new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (node2.Name)
                                    {
                                        case "MaxDiffCurrent":
                                            tempStore = Convert.ToDouble(rd[5].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "MaxBiasCurrent":
                                            tempStore = Convert.ToDouble(rd[6].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "DiffCurrent":
                                            tempStore = Convert.ToDouble(rd[7].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "BiasCurrent":
                                            tempStore = Convert.ToDouble(rd[8].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        default:
                                            new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                            break;
                                    }
                                }
                            }
                            break;
                        case "PhaseC":
                            foreach (XmlNode node2 in node1.ChildNodes)
                            {
                                if (version.Equals("D") && variant.Equals("A"))
                                {
                                    switch (node2.Name)
                                    {
                                        case "MaxDiffCurrent":
                                            tempStore = Convert.ToDouble(rd[7].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "MaxBiasCurrent":
                                            tempStore = Convert.ToDouble(rd[8].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "MinBiasCurrent":
                                            tempStore = Convert.ToDouble(rd[9].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        default:
                                            new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (node2.Name)
                                    {
                                        case "MaxDiffCurrent":
                                            tempStore = Convert.ToDouble(rd[9].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "MaxBiasCurrent":
                                            tempStore = Convert.ToDouble(rd[10].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "DiffCurrent":
                                            tempStore = Convert.ToDouble(rd[11].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        case "BiasCurrent":
                                            tempStore = Convert.ToDouble(rd[12].Value, decimalPoint);
                                            node2.InnerXml = String.Format(decimalPoint, "{0:0.###}", tempStore * 100);
                                            break;
                                        default:
                                            new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                                            break;
                                    }
                                }
                            }
                            break;
                        // Any record child not named Time, Duration, PhaseA, PhaseB or PhaseC is
                        // reported and skipped, and keeps its text.
                        default:
                            new PCMToolMessage("Invalid XML format in setting groups in LD file!", Category.Exception);
                            break;
                    }
                }
               
                // Clone copies the model with all its descendants, so filling modelNode for the
                // next record leaves the records already appended unchanged.
                parentNode.AppendChild(modelNode.Clone());
            }


            //Turn off editing rights
            try
            {
                // After the last record, the row selection on FLTMSTA1 is set back to 1 and then
                // CnfEdit is written as 0. Both writes are sent for every unit, including the
                // version D units that never selected a row.
                PCMpar1 = new PCMInterfaces.Communication.PCMParameterDescription("LD0.FLTMSTA1.SelRow.Oper.ctlVal", 1);
                writeList1 = new List<PCMInterfaces.Communication.PCMParameterDescription>();
                writeList1.Add(PCMpar1);
                communicationWrapper.WriteParameter(iednso, writeList1, 5);
                writeList1.Clear();
                PCMpar1 = new PCMInterfaces.Communication.PCMParameterDescription("LD0.LLN0.SGCB.CnfEdit", 0);
                writeList1.Add(PCMpar1);
                communicationWrapper.WriteParameter(iednso, writeList1, 5);
                writeList1.Clear();
            }
            catch (Exception ex)
            {
                // A failure here returns null without saving, even though every record has been
                // read.
                communicationWrapper.EndSession();
                communicationWrapper = null;
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return null;
            }
            // Normal end of the session; the document is saved only after it.
            communicationWrapper.EndSession();
            communicationWrapper = null;

            #endregion


            RE_615Object_OnProgressMessage(this, resourceManager.GetString("SavingLDFile_message"), 95);
            // Output goes to a fixed subfolder of PCMDataLocation and is named after the template,
            // so a template named relay.xml gives relay_LD.xml.
            string path = Path.Combine(Path.Combine(iednso.Kernel.PCMDataLocation, "Differential Characteristics Tool"),
                                       Path.GetFileNameWithoutExtension(fileLocation) + "_LD.xml");
            // The subfolder is created when it is missing, so the Save below has a folder to write
            // into.
            if (!Directory.Exists(Path.Combine(iednso.Kernel.PCMDataLocation, "Differential Characteristics Tool")))
                Directory.CreateDirectory(Path.Combine(iednso.Kernel.PCMDataLocation, "Differential Characteristics Tool"));
            // An earlier export with the same name is deleted and replaced by this one.
            if (File.Exists(path)) File.Delete(path);
            // Saves the edited template, with the setting groups filled at the start and the
            // rebuilt fault records.
            doc.Save(path);
            RE_615Object_OnProgressMessage(this, resourceManager.GetString("Ready_message"), 100);
            // Returns the path of the file just saved; the template at fileLocation is unchanged.
            return path;
        }

        #endregion CreateLDToolFile
    }
}
