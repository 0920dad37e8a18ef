// Stand-in for the marketplace entities library that can't be had here: only the members the
// program calls, with an in-memory table in place of the stored line values' database.
namespace NextWay.Entities.Marketplace.Tendering
{
    public class ContractData
    {
    }
}

namespace NextWay.Entities.Marketplace.EnumeratedValues.Choices
{
    public enum BusinessItemLineValuePropertyTypeEnum
    {
        Description,
        Quantity,
        UnitPrice,
        TotalPrice
    }
}

namespace NextWay.Entities.Marketplace.TenderingSupport
{
    using System.Collections.Generic;
    using System.Linq;
    using NextWay.Entities.Marketplace.EnumeratedValues.Choices;
    using NextWay.Entities.Marketplace.ProcurementInformationModel.QuestionImplementation;

    public class BusinessItemLineValue
    {
        public BusinessItemLineValuePropertyTypeEnum PropertyType { get; set; }
        public string Value { get; set; }
    }

    public class BusinessItemLine
    {
        public string Identifier { get; set; }
        public List<BusinessItemLineValue> Values { get; set; } = new List<BusinessItemLineValue>();

        // Throws when the line holds no value of that type: the line can't take it.
        public BusinessItemLineValue this[BusinessItemLineValuePropertyTypeEnum propertyType]
        {
            get { return this.Values.First(v => v.PropertyType == propertyType); }
        }

        public List<BusinessItemLineValue> GetValues(BusinessItemLineValuePropertyTypeEnum propertyType)
        {
            return this.Values.Where(v => v.PropertyType == propertyType).ToList();
        }
    }

    public class BusinessItemOutlineContainer
    {
        public string Identifier { get; set; }
        public List<Question> QuestionItems { get; set; } = new List<Question>();
    }
}

namespace NextWay.Entities.Marketplace.ProcurementInformationModel.QuestionImplementation
{
    public abstract class Question
    {
    }
}

namespace NextWay.Entities.Marketplace.ProcurementInformationModel.PriceListQuestionImplementation
{
    using System.Collections.Generic;
    using NextWay.Entities.Marketplace.ProcurementInformationModel.QuestionImplementation;
    using NextWay.Entities.Marketplace.TenderingSupport;

    public class PriceListQuestion : Question
    {
        public long PimId { get; set; }
        public List<BusinessItemLine> Lines { get; set; } = new List<BusinessItemLine>();
        public BusinessItemLine TotalLine { get; set; }
    }

    public class PriceListQuestionIterator
    {
        private readonly PriceListQuestion question;
        private int index;

        public PriceListQuestionIterator(PriceListQuestion question)
        {
            this.question = question;
        }

        // Null when the question has no lines or the walk has passed the last one.
        public BusinessItemLine CurrentLine
        {
            get { return this.index < this.question.Lines.Count ? this.question.Lines[this.index] : null; }
        }

        public bool MoveNext()
        {
            this.index++;
            return this.index < this.question.Lines.Count;
        }
    }
}

namespace NextWay.Entities.Marketplace.DataSheet
{
    using System.Collections.Generic;
    using System.Linq;
    using NextWay.Entities.Marketplace.EnumeratedValues.Choices;
    using NextWay.Entities.Marketplace.TenderingSupport;

    public interface IDataSheetHelper
    {
        public static IList<T> GetQuestionItemsByType<T>(BusinessItemOutlineContainer container)
        {
            return container.QuestionItems.OfType<T>().ToList();
        }
    }

    public class DataSheetItemLineValuesDBQueries
    {
        public long DataId { get; set; }
        public string ContainerIdentifier { get; set; }
        public long PimId { get; set; }
        public bool IsTotalLine { get; set; }
        public string LineIdentifier { get; set; }
        public BusinessItemLineValuePropertyTypeEnum PropertyType { get; set; }
        public string Value { get; set; }
    }

    // Stand-in for the stored values' database: a table of rows that a caller fills.
    public class DataSheetItemLineValuesRepository
    {
        public List<DataSheetItemLineValuesDBQueries> Rows { get; } = new List<DataSheetItemLineValuesDBQueries>();

        public IList<DataSheetItemLineValuesDBQueries> RequestGetBuyerLineValuesByContainer(long dataId, string containerIdentifier, long pimId)
        {
            return this.Select(dataId, containerIdentifier, pimId, false);
        }

        public IList<DataSheetItemLineValuesDBQueries> RequestGetBuyerTotalLineValuesByContainer(long dataId, string containerIdentifier, long pimId)
        {
            return this.Select(dataId, containerIdentifier, pimId, true);
        }

        private IList<DataSheetItemLineValuesDBQueries> Select(long dataId, string containerIdentifier, long pimId, bool isTotalLine)
        {
            return this.Rows.Where(r => r.DataId == dataId && r.ContainerIdentifier == containerIdentifier && r.PimId == pimId && r.IsTotalLine == isTotalLine).ToList();
        }
    }

    public static class DataSheetItemLineValues
    {
        public static DataSheetItemLineValuesRepository Repository { get; } = new DataSheetItemLineValuesRepository();
    }
}
