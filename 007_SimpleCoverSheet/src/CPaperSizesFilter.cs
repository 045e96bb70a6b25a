/*
 * Holds one on/off switch per paper size family so callers can say which groups of sizes to show;
 * it is filled either from separate booleans or from an EPaperSizes flag set.
 */
namespace SimpleCoversheet
{
    public struct CPaperSizesFilter
    {
        public bool ShowISO216_A;
        public bool ShowISO216_B;
        public bool ShowISO269_C;
        public bool ShowISO217_SRA;
        public bool ShowD0;
        public bool ShowAmerican;
        public bool ShowEnglishPaper;
        public bool ShowEnglishBook;

        /// <summary>
        /// Fields are assigned in a different order from the parameters, but each field gets its
        /// own matching parameter; a default-constructed struct hides every family.
        /// </summary>
        public CPaperSizesFilter(bool showISO216_A, bool showISO216_B, bool showISO269_C, bool showISO217_SRA,
            bool showD0, bool showAmerican, bool showEnglishPaper, bool showEnglishBook)
        {
            ShowISO216_A = showISO216_A;
            ShowISO216_B = showISO216_B;
            ShowISO217_SRA = showISO217_SRA;
            ShowISO269_C = showISO269_C;
            ShowD0 = showD0;
            ShowAmerican = showAmerican;
            ShowEnglishBook = showEnglishBook;
            ShowEnglishPaper = showEnglishPaper;
        }

        /// <summary>
        /// Each field tests its own flag with mask-equals-flag, so a flag made of several bits is
        /// true only when all of those bits are set.
        /// </summary>
        public CPaperSizesFilter(EPaperSizes paperSizes)
        {
            ShowISO216_A = ((paperSizes & EPaperSizes.epsISO216_A) == EPaperSizes.epsISO216_A);
            ShowISO216_B = ((paperSizes & EPaperSizes.epsISO216_B) == EPaperSizes.epsISO216_B);
            ShowISO217_SRA = ((paperSizes & EPaperSizes.epsISO217_SRA) == EPaperSizes.epsISO217_SRA);
            ShowISO269_C = ((paperSizes & EPaperSizes.epsISO269_C) == EPaperSizes.epsISO269_C);
            ShowD0 = ((paperSizes & EPaperSizes.epsD0) == EPaperSizes.epsD0);
            ShowAmerican = ((paperSizes & EPaperSizes.epsAmerican) == EPaperSizes.epsAmerican);
            ShowEnglishBook = ((paperSizes & EPaperSizes.epsEnglishBook) == EPaperSizes.epsEnglishBook);
            ShowEnglishPaper = ((paperSizes & EPaperSizes.epsEnglishPaper) == EPaperSizes.epsEnglishPaper);
        }
    }
}
