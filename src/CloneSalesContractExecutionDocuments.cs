/*
 * Scans an XML document of business item lines and reports each line that holds more than one
 * value for the same property type, and separately fills price list lines in a container with
 * stored buyer values. Execution opens a business transaction under a fixed session, reads and
 * parses the XML, then walks every element depth-first. The business transaction is opened before
 * the XML is read and is disposed in the finally block whatever happens. The fill method works per
 * price list question: it groups fetched line values by line identifier, walks the question's
 * lines with an iterator to assign them, then assigns total values.
 */
namespace CloneSalesContractExecutionDocuments
{
    using NextWay.Entities.Marketplace.DataSheet;
    using NextWay.Entities.Marketplace.ProcurementInformationModel.PriceListQuestionImplementation;
    using NextWay.Entities.Marketplace.ProcurementInformationModel.QuestionImplementation;
    using NextWay.Entities.Marketplace.TenderingSupport;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Xml.Linq;
    using Vortal.CommonLibrary.BusinessTransactions;
    using Vortal.CommonLibrary.Entities;
    using Vortal.CommonLibrary.Common;
    using System.Globalization;
    using NextWay.Entities.Marketplace.EnumeratedValues.Choices;
    using System.Collections;

    public class CloneSalesContractExecutionDocuments
    {
        /// <summary>
        /// The arguments are ignored; all inputs are fixed in the code.
        /// </summary>
        static public void Main(string[] args)
        {
            CloneSalesContractExecutionDocuments.ExecuteInternal();
        }

        static public void ExecuteInternal()
        {
            // The full type name of ContractData is what the transaction receives as its assembly
            // name.
            string assemblyName = typeof(NextWay.Entities.Marketplace.Tendering.ContractData).FullName;
            // Starts as null so the finally block disposes only a transaction that was actually
            // constructed.
            BusinessTransaction businessTransaction = null;
            try
            {
                ApplicationInfo applicationInfo = new ApplicationInfo()
                {
                    ClientApplicationName = CommonSettings.ApplicationName,
                    ClientApplicationDateTime = DateTime.Now
                };

                // The session runs as user and company "SA" with the current thread's culture.
                SessionInfo sessionInfo = new SessionInfo()
                {
                    ResponsibleUser = "SA",
                    LoggedCompanyCode = "SA",
                    CultureCode = CultureInfo.CurrentCulture.Name
                };

                businessTransaction = new BusinessTransaction(assemblyName, applicationInfo, sessionInfo, new ProcessInfo(), false);

                // The whole file at a fixed local path is read into memory at once; a missing file
                // throws here and the transaction is still disposed.
                string xml = File.ReadAllText(@"C:\CO1.REQ.813639_1.txt");
                XElement xelement = XElement.Parse(xml);
                // Only the root's children are passed on, so the root element itself is never
                // tested as a line.
                List<XElement> elements = xelement.Elements().ToList();

                LoadRecursively(elements);
            }
            finally
            {
                if (businessTransaction != null)
                {
                    businessTransaction.Dispose();                    
                }
            }
        }

        /// <summary>
        /// Pre-order depth-first walk: each element is checked before its children, recursion depth
        /// equals XML nesting depth, and an empty list returns at once.
        /// </summary>
        public static void LoadRecursively(List<XElement> l)
        {
            foreach (XElement xl in l)
            {
                // Only elements named with the full type name are deserialized as lines and
                // inspected; other elements are still walked for nested lines.
                if (xl.Name.ToString().Equals("NextWay.Entities.Marketplace.TenderingSupport.BusinessItemLine"))
                {
                    // The element is turned back into XML text and deserialized as a whole line.
                    BusinessItemLine li = xl.ToString().DeserializeFromXml<BusinessItemLine>();
                    // Every enum value is checked, so one line can print several "Dup" rows, one
                    // per repeated property type.
                    foreach (BusinessItemLineValuePropertyTypeEnum pt in Enum.GetValues(typeof(BusinessItemLineValuePropertyTypeEnum)))
                    {
                        if (li.GetValues(pt).Count > 1)
                        {
                            Console.WriteLine("Dup: " + li.Identifier + " " + pt);
                        }
                    }
                }
   
                // Children of matched lines are walked too, so lines nested inside lines are also
                // found.
                LoadRecursively(xl.Elements().ToList());
            }
        }

        /// <summary>
        /// A null container does nothing. For each price list question, stored buyer values are
        /// copied onto matching lines and then onto the total line.
        /// </summary>
        public static void FillDivisionWithRequestValues(BusinessItemOutlineContainer division, long dataId)
        {
            if (division != null)
            {
                IList<PriceListQuestion> priceListQuestions = IDataSheetHelper.GetQuestionItemsByType<PriceListQuestion>(division);

                if (priceListQuestions != null && priceListQuestions.Count > 0)
                {
                    foreach (PriceListQuestion priceListQuestion in priceListQuestions)
                    {
                        // Stays null when the repository returns no values, which skips the line
                        // walk; totals are still loaded below.
                        Dictionary<string, List<DataSheetItemLineValuesDBQueries>> valuesForSupplierLines = null;
                        IList<DataSheetItemLineValuesDBQueries> lineValues = DataSheetItemLineValues.Repository.RequestGetBuyerLineValuesByContainer(dataId, division.Identifier, priceListQuestion.PimId);
                        if (lineValues != null && lineValues.Count > 0)
                        {
                            valuesForSupplierLines = new Dictionary<string, List<DataSheetItemLineValuesDBQueries>>();
                            foreach (DataSheetItemLineValuesDBQueries value in lineValues)
                            {
                                List<DataSheetItemLineValuesDBQueries> p;
                                // Groups values by line; for identifiers A, A, B this gives A with
                                // two values and B with one.
                                if (!valuesForSupplierLines.TryGetValue(value.LineIdentifier, out p))
                                {
                                    p = new List<DataSheetItemLineValuesDBQueries>();
                                    valuesForSupplierLines.Add(value.LineIdentifier, p);
                                }
                                p.Add(value);
                            }
                        }

                        if (valuesForSupplierLines != null)
                        {
                            // The do-while handles the current line before calling MoveNext, so
                            // the first line is processed; a null current line ends the walk.
                            PriceListQuestionIterator iterator = new PriceListQuestionIterator(priceListQuestion);
                            do
                            {
                                BusinessItemLine currLine = iterator.CurrentLine;
                                if (currLine == null)
                                {
                                    break;
                                }

                                List<DataSheetItemLineValuesDBQueries> values;

                                // Lines with no stored values are left unchanged.
                                if (valuesForSupplierLines.TryGetValue(currLine.Identifier, out values))
                                {
                                    foreach (BusinessItemLineValuePropertyTypeEnum pt in Enum.GetValues(typeof(BusinessItemLineValuePropertyTypeEnum)))
                                    {
                                        // Repeated values are reported as they stand before any
                                        // assignment.
                                        if (currLine.GetValues(pt).Count > 1)
                                        {
                                            Console.WriteLine("Dup: " + currLine.Identifier + " " + pt);
                                        }
                                    }

                                    foreach (DataSheetItemLineValuesDBQueries value in values)
                                    {
                                        try { 
                                         // Values are applied in repository order, so a later
                                         // value for the same property type overwrites an earlier
                                         // one. Any failure is logged with the line and property
                                         // type, and the remaining values are still applied.
                                         currLine[value.PropertyType].Value = value.Value;
                                        } catch (Exception)
                                        {
                                            Console.WriteLine(currLine.Identifier +" - > "+value.PropertyType);
                                        }

                                    }
                                }
                            }
                            while (iterator.MoveNext());
                        }

                        // Totals are fetched per question whether or not any line values existed.
                        IList<DataSheetItemLineValuesDBQueries> lineTotalValues = DataSheetItemLineValues.Repository.RequestGetBuyerTotalLineValuesByContainer(dataId, division.Identifier, priceListQuestion.PimId);

                        if (lineTotalValues != null && lineTotalValues.Count > 0)
                        {
                            foreach (DataSheetItemLineValuesDBQueries value in lineTotalValues)
                            {
                                // Unlike line values, a failure here is not caught and leaves the
                                // method, skipping any remaining questions.
                                priceListQuestion.TotalLine[value.PropertyType].Value = value.Value;
                            }
                        }
                    }
                }
            }
        }
    }
}
