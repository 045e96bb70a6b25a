/*
 * Declares the OCR engine choices and the kinds of content a zone may hold, which choose its
 * allowed characters and autocorrection.
 */
namespace Simple.OCR.FineReader;

public enum OCREngines
{
    SimpleOCR,
    TextBridge,
    FineReader,
    OmniPage,
    Tesseract,
    AWSText,
    AWSForms,
    AWSInvoice,
    AWSFormsTables,
    AWSTables,
    LLM,
    CloudOCR
}
public enum OCRDataTypes
{
    Text,
    Integer,
    Decimal,
    Currency,
    Uppercase,
    Lowercase,
    Letters,
    DateNumbers,
    DateWords,
    Alphanumeric
}
