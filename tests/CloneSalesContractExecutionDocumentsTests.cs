/*
 * Runs the program's entry point and its fill step against a copied request file and against rows
 * placed in the shared static stored-values table, and checks both what gets written to the
 * console and which line values end up set. The helpers build the fixtures: Line gives a line one
 * empty slot per listed type, Division wraps the lines in container "D1" holding one price-list
 * question with PimId 1, and Store adds a row with that same PimId. Capture collects console
 * output, and the constructor empties the table, so no test sees rows left by another.
 */
namespace CloneSalesContractExecutionDocuments.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using NextWay.Entities.Marketplace.DataSheet;
    using NextWay.Entities.Marketplace.EnumeratedValues.Choices;
    using NextWay.Entities.Marketplace.ProcurementInformationModel.PriceListQuestionImplementation;
    using NextWay.Entities.Marketplace.TenderingSupport;
    using Xunit;

    // One class, so the tests that swap the console and the stored rows never run side by side.
    public class CloneSalesContractExecutionDocumentsTests
    {
        // xunit makes a new instance for each test, so each starts with an empty stored-values table.
        public CloneSalesContractExecutionDocumentsTests()
        {
            DataSheetItemLineValues.Repository.Rows.Clear();
        }

        [Fact]
        public void MainReportsEachLineHoldingOneTypeTwice()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string previous = Directory.GetCurrentDirectory();
            File.Copy(Path.Combine(AppContext.BaseDirectory, "CO1.REQ.813639_1.txt"), Path.Combine(folder, @"C:\CO1.REQ.813639_1.txt"));
            Directory.SetCurrentDirectory(folder);
            try
            {
                // Main gets no arguments, and the whole console output must be exactly this one
                // line with its newline, so any other report line fails the test.
                Assert.Equal("Dup: 1.2 UnitPrice" + Environment.NewLine, Capture(() => CloneSalesContractExecutionDocuments.Main(new string[0])));
            }
            finally
            {
                // The current directory belongs to the whole process, so it is put back even when
                // the assertion throws; otherwise later tests would run in the temporary folder.
                Directory.SetCurrentDirectory(previous);
            }
        }

        [Fact]
        public void FillWritesOwnRowsOntoLinesAndTotalLine()
        {
            // The first line has Quantity and UnitPrice slots, the second only Quantity, and the
            // total line only TotalPrice; every slot starts with a null value.
            BusinessItemLine first = Line("L1", BusinessItemLineValuePropertyTypeEnum.Quantity, BusinessItemLineValuePropertyTypeEnum.UnitPrice);
            BusinessItemLine second = Line("L2", BusinessItemLineValuePropertyTypeEnum.Quantity);
            BusinessItemLine total = Line("T", BusinessItemLineValuePropertyTypeEnum.TotalPrice);
            BusinessItemOutlineContainer division = Division(total, first, second);
            // Data sheet 5 and container "D1" match four rows; only the one marked as a total line
            // belongs to the total line.
            Store(5, "D1", false, "L1", BusinessItemLineValuePropertyTypeEnum.Quantity, "3");
            Store(5, "D1", false, "L1", BusinessItemLineValuePropertyTypeEnum.UnitPrice, "2");
            Store(5, "D1", false, "L2", BusinessItemLineValuePropertyTypeEnum.Quantity, "4");
            Store(5, "D1", true, "T", BusinessItemLineValuePropertyTypeEnum.TotalPrice, "22");
            // Rows of another data sheet and of another container come last, so applying them would overwrite.
            Store(6, "D1", false, "L2", BusinessItemLineValuePropertyTypeEnum.Quantity, "99");
            Store(5, "D2", false, "L1", BusinessItemLineValuePropertyTypeEnum.Quantity, "98");

            // Empty output means nothing is reported when each matching row finds exactly one slot
            // of its type.
            Assert.Equal("", Capture(() => CloneSalesContractExecutionDocuments.FillDivisionWithRequestValues(division, 5)));

            // Traced: L1 Quantity stays "3" rather than the "D2" row's "98", and L2 Quantity stays
            // "4" rather than data sheet 6's "99".
            Assert.Equal("3", first[BusinessItemLineValuePropertyTypeEnum.Quantity].Value);
            Assert.Equal("2", first[BusinessItemLineValuePropertyTypeEnum.UnitPrice].Value);
            Assert.Equal("4", second[BusinessItemLineValuePropertyTypeEnum.Quantity].Value);
            Assert.Equal("22", total[BusinessItemLineValuePropertyTypeEnum.TotalPrice].Value);
        }

        [Fact]
        public void FillReportsDuplicateAndValueLineCannotTakeThenGoesOn()
        {
            // Description appears twice and there is no UnitPrice slot, so one line covers both
            // reports; the total line "T" has no values and no total rows are stored.
            BusinessItemLine line = Line("L1", BusinessItemLineValuePropertyTypeEnum.Description, BusinessItemLineValuePropertyTypeEnum.Description, BusinessItemLineValuePropertyTypeEnum.Quantity);
            BusinessItemOutlineContainer division = Division(Line("T"), line);
            Store(7, "D1", false, "L1", BusinessItemLineValuePropertyTypeEnum.UnitPrice, "1");
            Store(7, "D1", false, "L1", BusinessItemLineValuePropertyTypeEnum.Quantity, "5");

            string output = Capture(() => CloneSalesContractExecutionDocuments.FillDivisionWithRequestValues(division, 7));

            // The duplicate is reported even though no Description row is stored, and it comes
            // before the report of the UnitPrice row the line can't take; the later Quantity row
            // is still applied, giving "5".
            Assert.Equal("Dup: L1 Description" + Environment.NewLine + "L1 - > UnitPrice" + Environment.NewLine, output);
            Assert.Equal("5", line[BusinessItemLineValuePropertyTypeEnum.Quantity].Value);
        }

        /// <summary>
        /// Console.Out is restored in finally, so an exception from the action still fails the test
        /// without leaving later output redirected; the result is everything written during the
        /// action.
        /// </summary>
        private static string Capture(Action action)
        {
            TextWriter previous = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }

            return writer.ToString();
        }

        /// <summary>
        /// Repeating a type in the list adds a second slot of that type, which is how the duplicate
        /// fixtures are built; the line's indexer returns only the first such slot.
        /// </summary>
        private static BusinessItemLine Line(string identifier, params BusinessItemLineValuePropertyTypeEnum[] propertyTypes)
        {
            BusinessItemLine line = new BusinessItemLine() { Identifier = identifier };
            foreach (BusinessItemLineValuePropertyTypeEnum propertyType in propertyTypes)
            {
                line.Values.Add(new BusinessItemLineValue() { PropertyType = propertyType });
            }

            return line;
        }

        /// <summary>
        /// The fixed PimId 1 and identifier "D1" have to agree with Store, which always writes
        /// PimId 1; the lines are copied into a new list.
        /// </summary>
        private static BusinessItemOutlineContainer Division(BusinessItemLine totalLine, params BusinessItemLine[] lines)
        {
            PriceListQuestion question = new PriceListQuestion() { PimId = 1, TotalLine = totalLine, Lines = new List<BusinessItemLine>(lines) };
            BusinessItemOutlineContainer division = new BusinessItemOutlineContainer() { Identifier = "D1" };
            division.QuestionItems.Add(question);
            return division;
        }

        /// <summary>
        /// Rows go into the static table that the program reads, so they stay until the next test's
        /// constructor clears it.
        /// </summary>
        private static void Store(long dataId, string containerIdentifier, bool isTotalLine, string lineIdentifier, BusinessItemLineValuePropertyTypeEnum propertyType, string value)
        {
            DataSheetItemLineValues.Repository.Rows.Add(new DataSheetItemLineValuesDBQueries()
            {
                DataId = dataId,
                ContainerIdentifier = containerIdentifier,
                PimId = 1,
                IsTotalLine = isTotalLine,
                LineIdentifier = lineIdentifier,
                PropertyType = propertyType,
                Value = value
            });
        }
    }
}
