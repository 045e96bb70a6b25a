/*
 * Builds and queries a list of named paper sizes from fixed tables, one private method per family,
 * each creating its entries in the measure units passed in. The constructors store the units and a
 * filter of eight flags, then call LoadPaperSizes, which clears the list and appends each enabled
 * family in a fixed order. Lookup by name is a linear Find on ShortPaperName. The string indexer
 * throws when nothing matches, while the string overload of Contains returns false instead. The
 * list can be reloaded at any time with another filter, and the stored units are reused when none
 * are given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SimpleCoversheet
{
    [Serializable()]
    public class CPaperSizeCollection : List<CPaperSize>
    {
        //default filter
        public CPaperSizesFilter Filter { get { return m_cpfsDefaultFilter; } }

        //default graphics units
        const GraphicsUnit GU_DEFAULT_MEASUREUNITS = GraphicsUnit.Millimeter;

        /// <summary>
        /// Looks a size up by its short name through GetPaperSizeByName; a miss throws
        /// KeyNotFoundException, so call Contains first when absence is expected.
        /// </summary>
        public virtual CPaperSize this[string key]
        {
            get
            {
                CPaperSize cpsRetValue = GetPaperSizeByName(key);

                if (cpsRetValue == null)
                {
                    throw new KeyNotFoundException();
                }

                return cpsRetValue;
            }
        }

        /// <summary>
        /// Units used by the one-argument LoadPaperSizes; the array constructor leaves this at
        /// millimeters.
        /// </summary>
        GraphicsUnit m_guMeasureUnits = GraphicsUnit.Millimeter;
        /// <summary>
        /// Filter used when the caller supplies none: only its first flag is set and the other
        /// seven are false.
        /// </summary>
        CPaperSizesFilter m_cpfsDefaultFilter = new CPaperSizesFilter(true, false, false, false, false, false, false, false);

        /// <summary>
        /// Takes the given sizes as they are and loads no predefined table; the units stay at the
        /// millimeter default.
        /// </summary>
        public CPaperSizeCollection(CPaperSize[] array)
        {
            AddRange(array);
        }

        public CPaperSizeCollection() : this(GraphicsUnit.Millimeter)
        {
        }
        /// <summary>
        /// Every constructor except the array one passes through here, so the default filter is
        /// loaded once before any replacement filter is applied.
        /// </summary>
        public CPaperSizeCollection(GraphicsUnit measureUnits)
        {
            m_guMeasureUnits = measureUnits;
            LoadPaperSizes(m_cpfsDefaultFilter, measureUnits);
        }
        /// <summary>
        /// The chained constructor has already loaded the default filter in millimeters; storing
        /// the new filter and loading again replaces that content, because loading clears the list
        /// first.
        /// </summary>
        public CPaperSizeCollection(CPaperSizesFilter filter)
            : this(GraphicsUnit.Millimeter)
        {
            m_cpfsDefaultFilter = filter;
            LoadPaperSizes(filter);
        }
        public CPaperSizeCollection(GraphicsUnit measureUnits, CPaperSizesFilter filter)
            : this(GraphicsUnit.Millimeter)
        {
            // Overwrites the millimeter units set by the chained constructor before reloading, so
            // the entries are built in the requested units.
            m_guMeasureUnits = measureUnits;
            m_cpfsDefaultFilter = filter;
            LoadPaperSizes(filter, measureUnits);
        }

        /// <summary>
        /// Reloads using the units stored at construction.
        /// </summary>
        public void LoadPaperSizes(CPaperSizesFilter filter)
        {
            LoadPaperSizes(filter, m_guMeasureUnits);
        }

        /// <summary>
        /// Loads paper sizes
        /// </summary>
        public void LoadPaperSizes(CPaperSizesFilter filter, GraphicsUnit measureUnits)
        {
            // Clearing first makes each load replace the list instead of appending to it; without
            // this, a second load would leave every name twice.
            Clear();

            // Families are appended in this fixed order, and the list order and the first match by
            // name follow it: A, B, SRA/RA, C, American, D, English book, then English paper.
            if (filter.ShowISO216_A)
            {
                AddRange(GetISO216_A_Sizes(measureUnits));
            }
            if (filter.ShowISO216_B)
            {
                AddRange(GetISO216_B_Series(measureUnits));
            }
            if (filter.ShowISO217_SRA)
            {
                AddRange(GetISO217_SRA_Series(measureUnits));
            }
            if (filter.ShowISO269_C)
            {
                AddRange(GetISO269_C_Series(measureUnits));
            }

            if (filter.ShowAmerican)
            {
                AddRange(GetAmerican_PaperSizes(measureUnits));
            }
            if (filter.ShowD0)
            {
                AddRange(GetD_PaperSizes(measureUnits));
            }

            if (filter.ShowEnglishBook)
            {
                AddRange(GetEnglishBook_PaperSizes(measureUnits));
            }
            if (filter.ShowEnglishPaper)
            {
                AddRange(GetEnglishPaper_PaperSizes(measureUnits));
            }
        }

        /// <summary>
        /// Determines if a paper size with a given paperSizeName is contained in this collection
        /// </summary>
        public bool Contains(string paperSizeName)
        {
            // String overload beside the inherited Contains(CPaperSize); it matches by name, not
            // by the paper size object.
            return (this.GetPaperSizeByName(paperSizeName) != null);
        }

        /// <summary>
        /// Returns a paper size in this collection with a given paperSizeName or null if not found
        /// </summary>
        private CPaperSize GetPaperSizeByName(string paperSizeName)
        {
            // List.Find returns the first entry whose ShortPaperName equals the key under ordinal,
            // case-sensitive comparison, or null when none does; for example "a4" does not find
            // "A4".
            return this.Find(delegate(CPaperSize paperSize)
            {
                if (paperSize.ShortPaperName != paperSizeName)
                    return false;
                return true;
            });
        }

        /// <summary>
        /// Return ISO216 A Series with different measure units
        /// </summary>
        private CPaperSize[] GetISO216_A_Sizes(GraphicsUnit measureUnits)
        {
            // Each entry is built from a name, two numbers and the requested units, and CPaperSize
            // decides how the numbers become a size. In this table the first number of each pair
            // is the smaller one.
            return new CPaperSize[] {
                new CPaperSize("A0", 3311, 4681, measureUnits)
                , new CPaperSize("A1", 2339, 3311, measureUnits)
                , new CPaperSize("A2", 1653, 2339, measureUnits)
                , new CPaperSize("A3", 1169, 1653, measureUnits)
                , new CPaperSize("A4", 827, 1169, measureUnits)
                , new CPaperSize("A5", 580, 827, measureUnits)
                , new CPaperSize("A6", 410, 580, measureUnits)
                , new CPaperSize("A7", 290, 410, measureUnits)
                , new CPaperSize("A8", 200, 290, measureUnits)
                , new CPaperSize("A9", 150, 200, measureUnits)
                , new CPaperSize("A10", 100, 150, measureUnits)
            };
        }

        /// <summary>
        /// Return ISO216 B Series with different measure units
        /// </summary>
        private CPaperSize[] GetISO216_B_Series(GraphicsUnit measureUnits)
        {
            return new CPaperSize[] {
                new CPaperSize("B0", 3940, 5570, measureUnits)
                , new CPaperSize("B1", 2780, 3940, measureUnits)
                , new CPaperSize("B2", 1970, 2780, measureUnits)
                , new CPaperSize("B3", 1390, 1970, measureUnits)
                , new CPaperSize("B4", 980, 1390, measureUnits)
                , new CPaperSize("B5", 690, 980, measureUnits)
                , new CPaperSize("B6", 490, 690, measureUnits)
                , new CPaperSize("B7", 350, 490, measureUnits)
                , new CPaperSize("B8", 240, 350, measureUnits)
                , new CPaperSize("B9", 170, 240, measureUnits)
                , new CPaperSize("B10", 120, 170, measureUnits)
            };
        }

        /// <summary>
        /// Return ISO217_SRA Series with different measure units
        /// </summary>
        private CPaperSize[] GetISO217_SRA_Series(GraphicsUnit measureUnits)
        {
            // Besides SRA0 to SRA4, this table also holds RA0 to RA4, so enabling the SRA flag
            // loads all ten entries.
            return new CPaperSize[] {
                new CPaperSize("SRA0", 3543, 5039, measureUnits)
                , new CPaperSize("SRA1", 2520, 3543, measureUnits)
                , new CPaperSize("SRA2", 1772, 2520, measureUnits)
                , new CPaperSize("SRA3", 1259, 1772, measureUnits)
                , new CPaperSize("SRA4", 886, 1259, measureUnits)
                , new CPaperSize("RA0", 3386, 4803, measureUnits)
                , new CPaperSize("RA1", 2402, 3386, measureUnits)
                , new CPaperSize("RA2", 1693, 2402, measureUnits)
                , new CPaperSize("RA3", 1201, 1693, measureUnits)
                , new CPaperSize("RA4", 847, 1201, measureUnits)
            };
        }

        /// <summary>
        /// Return ISO269_C Series with different measure units
        /// </summary>
        private CPaperSize[] GetISO269_C_Series(GraphicsUnit measureUnits)
        {
            // Also holds C7/6 and DL, which do not follow the C-number pattern; both load with the
            // C flag.
            return new CPaperSize[] {
                new CPaperSize("C0", 3610, 5110, measureUnits)
                , new CPaperSize("C1", 2550, 3610, measureUnits)
                , new CPaperSize("C2", 1800, 2550, measureUnits)
                , new CPaperSize("C3", 1280, 1800, measureUnits)
                , new CPaperSize("C4", 900, 1280, measureUnits)
                , new CPaperSize("C5", 640, 900, measureUnits)
                , new CPaperSize("C6", 450, 640, measureUnits)
                , new CPaperSize("C7", 320, 450, measureUnits)
                , new CPaperSize("C7/6", 320, 640, measureUnits)
                , new CPaperSize("C8", 220, 320, measureUnits)
                , new CPaperSize("C9", 160, 220, measureUnits)
                , new CPaperSize("C10", 110, 160, measureUnits)
                , new CPaperSize("DL", 460, 860, measureUnits)
            };
        }

        /// <summary>
        /// D0 is the only entry, so this flag adds one size.
        /// </summary>
        private CPaperSize[] GetD_PaperSizes(GraphicsUnit measureUnits)
        {
            return new CPaperSize[] {
                new CPaperSize("D0", 3035, 4291, measureUnits)
            };
        }

        //American paper sizes
        //Letter	8.5"	11"
        //Legal	8.5"	14"
        //Ledger	11"	17"
        //Tabloid	11"	17"	Rotated 90 degrees
        /// <summary>
        /// Return American Paper Sizes with different measure units
        /// </summary>
        private CPaperSize[] GetAmerican_PaperSizes(GraphicsUnit measureUnits)
        {
            // The numbers here are the inch figures of the note above multiplied by 100; for
            // example, Letter 8.5 by 11 becomes 850 and 1100. Tabloid lists Ledger's pair in
            // reverse order, matching the rotation note.
            return new CPaperSize[] {
                new CPaperSize("Letter", 850, 1100, measureUnits)
                , new CPaperSize("Legal", 850, 1400, measureUnits)
                , new CPaperSize("Ledger", 1100, 1700, measureUnits)
                , new CPaperSize("Tabloid", 1700, 1100, measureUnits)
                , new CPaperSize("Executive", 725, 1055, measureUnits)
            };
        }

        /// <summary>
        /// Return English Paper Sizes with different measure units
        /// </summary>
        private CPaperSize[] GetEnglishPaper_PaperSizes(GraphicsUnit measureUnits)
        {
            // Eleven names; in each pair the first number is the smaller one.
            return new CPaperSize[] {
                new CPaperSize("Foolscap", 1325, 1650, measureUnits)
                , new CPaperSize("Small Post", 1450, 1850, measureUnits)
                , new CPaperSize("Sheet and 1/3 cap", 1325, 2200, measureUnits)
                , new CPaperSize("Sheet and 1/2 cap", 1325, 2475, measureUnits)
                , new CPaperSize("Demy", 1550, 2000, measureUnits)
                , new CPaperSize("Large Post", 1650, 2100, measureUnits)
                , new CPaperSize("Small medium", 1750, 2200, measureUnits)
                , new CPaperSize("Medium", 1800, 2300, measureUnits)
                , new CPaperSize("Small Royal", 1900, 2400, measureUnits)
                , new CPaperSize("Royal", 2000, 2500, measureUnits)
                , new CPaperSize("Imperial", 2200, 3000, measureUnits)
            };

        }

        /// <summary>
        /// Return English Book Series with different measure units
        /// </summary>
        private CPaperSize[] GetEnglishBook_PaperSizes(GraphicsUnit measureUnits)
        {
            // Metric Large Crown octavo and Metric Paperback B Format carry the same numbers, 508
            // and 779. Lookup is by name, so both stay reachable.
            return new CPaperSize[] {
                new CPaperSize("Metric Crown quarto", 744, 968, measureUnits)
                , new CPaperSize("Metric Crown octavo", 484, 732, measureUnits)
                , new CPaperSize("Metric Large Crown quarto", 791, 1016, measureUnits)
                , new CPaperSize("Metric Large Crown octavo", 508, 779, measureUnits)
                , new CPaperSize("Metric Demy quarto", 862, 1087, measureUnits)
                , new CPaperSize("Metric Demy octavo", 543, 850, measureUnits)
                , new CPaperSize("Metric Royal quarto", 933, 1228, measureUnits)
                , new CPaperSize("Metric Royal octavo", 614, 921, measureUnits)
                , new CPaperSize("Metric Paperback A Format", 437, 701, measureUnits)
                , new CPaperSize("Metric Paperback A Format ns", 437, 713, measureUnits)
                , new CPaperSize("Metric Paperback B Format", 508, 779, measureUnits)
            };
        }
    }
}
