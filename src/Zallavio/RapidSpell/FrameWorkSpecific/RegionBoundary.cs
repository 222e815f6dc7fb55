namespace Zallavio.RapidSpell.FrameWorkSpecific
{
    using System;
    using System.Collections;
    using System.Text.RegularExpressions;

    /// <summary>
    /// NFA to accept a bounded region of a character string.
    /// </summary>
    public class RegionBoundary : AdvancedTextBoundary2
    {
        private bool ignoreAllButData;
        private bool ignoreAllButScriptTags;
        private bool ignoreAllButAPIComments;
        private ArrayList subRegions;

        /// <summary>
        /// A transition method that regenerates the boundary for the supplied text,
        /// by creating the proper type of regex based on its current type
        /// </summary>
        /// <param name="text">The text to create the boundary with</param>
        /// <param name="oldBoundary">This previous boundary.</param>
        /// <returns> A region boundary that has been set to text.</returns>
        public static RegionBoundary RegenerateBoundary(string text, RegionBoundary oldBoundary)
        {
            // Only Noncomposite boundaries are updated in place. Every composite type is rebuilt
            // by its factory, since its regions come from several merged boundaries.
            switch (oldBoundary.Type)
            {
                case RegionBoundary.RegionType.CodeFile:
                    return RegionBoundary.CreateCodeFileInstance(text);
                case RegionBoundary.RegionType.CodeFileVB:
                    return RegionBoundary.CreateCodeFileVBInstance(text);
                case RegionBoundary.RegionType.Noncomposite:
                    {
                        // Keeps the flags already set, and SetText re-runs region detection with
                        // them against the new text.
                        oldBoundary.SetText(text);
                        return oldBoundary;
                    }

                case RegionBoundary.RegionType.RESXFile:
                    return RegionBoundary.CreateRESXFileInstance(text);
                case RegionBoundary.RegionType.WebPage:
                    return RegionBoundary.CreateWebPageInstance(text);
                case RegionBoundary.RegionType.APIComments:
                    return RegionBoundary.CreateAPICommentsInstance(text);
                default:
                    throw new Exception(
                        "Unrecognized region boundary type, couldnt regenerate.");
            }
        }

        /// <summary>
        /// 	Creates the code file VB instance.
        /// </summary>
        /// <param name = "text">The text.</param>
        public static RegionBoundary CreateCodeFileVBInstance(string text)
        {
            RegionBoundary rb = new RegionBoundary();
            
            //ignore anything that is not inside of quotation marks.
            rb.IgnoreNonLiterals = true;
            rb.IgnoreXML = false;
            // Must be set before SetText, because IdentifyRegions checks for CodeFileVB to pick
            // the VB literal pattern, which has no backslash-escape handling.
            rb.Type = RegionBoundary.RegionType.CodeFileVB;
            rb.SetText(text);

            RegionBoundary rb2 = new RegionBoundary();
            rb2.IgnoreAllButAPIComments = true;
            rb2.IgnoreXML = true;
            rb2.SetText(text);

            // Adds the documentation comment text to the string literal regions.
            rb.Or(rb2);
            rb.Type = RegionBoundary.RegionType.CodeFileVB;
            return rb;
        }

        public static RegionBoundary CreateWebPageInstance(string text)
        {

            RegionBoundary rb = new RegionBoundary();
            rb.IgnoreAllButScriptTags = true;
            rb.IgnoreXML = true;
            rb.SetText(text);

            RegionBoundary rb2 = new RegionBoundary();
            rb2.IgnoreNonLiterals = true;
            rb2.IgnoreXML = true;
            // Only literals lying wholly inside one of rb's script regions are kept, since rb's
            // regions are passed as sub-regions.
            rb2.SetText(rb);

            RegionBoundary rb3 = new RegionBoundary();
            rb3.IgnoreAllButScriptTags = true;
            rb3.IgnoreXML = true;
            // The final result is page text outside scripts plus string literals inside them.
            rb3.SetText(text);           
            
            //Invert region boundary so text outside <script> tags
            //is set to 'included' and script content 'excluded'
            rb3.Invert();

            //merge in any text strings from the other method
            rb3.Or(rb2);
            rb3.Type = RegionBoundary.RegionType.WebPage;
            return rb3;
        }

        public static RegionBoundary CreateRESXFileInstance(string text)
        {
            RegionBoundary rb = new RegionBoundary();
            rb.IgnoreAllButData = true;
            // The captured region spans everything between the data tags, nested value elements
            // included, so markup inside it is ignored.
            rb.IgnoreXML = true;
            rb.SetText(text);
            rb.Type = RegionBoundary.RegionType.RESXFile;
            return rb;
        }

        public static RegionBoundary CreateCodeFileInstance(string text)
        {
            RegionBoundary rb = new RegionBoundary();
            rb.IgnoreNonLiterals = true;
            // Literal regions carry a 0 XML flag, while the documentation comment regions merged
            // in below carry their own flag of 1.
            rb.IgnoreXML = false;

            rb.SetText(text);

            RegionBoundary rb2 = new RegionBoundary();
            rb2.IgnoreAllButAPIComments = true;
            rb2.IgnoreXML = true;
            rb2.SetText(text);

            rb.Or(rb2);
            rb.Type = RegionBoundary.RegionType.CodeFile;
            return rb;
        }

        IComparer regionComparer = new RegionComparer();
        /// <summary>
        /// Orders regions by start offset only. Equal starts compare as 0, and ArrayList.Sort does
        /// not keep their prior order.
        /// </summary>
        class RegionComparer : IComparer
        {
            public int Compare(object a, object b)
            {
               
                int[] region1 = (int[])a;
                int[] region2 = (int[])b;

                if (region1[0] < region2[0])
                    return -1;
                if (region1[0] > region2[0])
                    return 1;
                else
                    return 0;
             }
        }

        /// <summary>
        /// Noncomposite is the default, so a boundary built with the constructor is updated in
        /// place by RegenerateBoundary.
        /// </summary>
        new RegionType Type = RegionType.Noncomposite;
        private enum RegionType { WebPage, RESXFile, CodeFile, CodeFileVB, Noncomposite, APIComments };


        /// <summary>
        /// Creates an empty, noncomposite region boundary.
        /// </summary>
        public RegionBoundary() { }

        /// <summary>
        /// Inverts the boundary edges. Counterintuitive as it is, its generally more useful to
        /// actually work with the text that is *not* outside of anything.
        /// </summary>
        public void Invert()
        {
            // Gaps are computed between neighbours, so regions must be in start order first.
            Regions.Sort(regionComparer);

            int[] gapBounds, gapFlags;
            if (Regions.Count == 0)
            {
                // With no regions, the inverse is the whole text as one region.
                gapBounds = new int[] { 0, theText.Length };
                gapFlags = new int[] { IgnoreXML ? 1 : 0 };
            }
            else
            {
                // n regions give n + 1 gaps: before the first, between each pair, and after the
                // last. Only the even slots of gapFlags are used.
                gapBounds = new int[(Regions.Count + 1) * 2];
                gapFlags = new int[(Regions.Count + 1) * 2];
                int rc = 0;
                for (int i = 0; i < gapBounds.Length; i += 2)
                {
                    if (i == 0)
                    {
                        gapBounds[i] = 0;
                        gapBounds[i + 1] = ((int[])Regions[rc])[0];
                        gapFlags[i] = ((int[])Regions[rc])[2];
                    }
                    else
                    {
                        gapBounds[i] = ((int[])Regions[rc - 1])[1];
                        // Each gap takes the XML flag of the region before it, and the leading gap
                        // takes the first region's. For example, length 100 with [10,20) and
                        // [40,50) gives [0,10), [20,40), [50,100). A gap can be empty, such as
                        // [0,0) when the first region starts at 0.
                        gapFlags[i] = ((int[])Regions[rc - 1])[2];
                        if (rc < Regions.Count)
                            gapBounds[i + 1] = ((int[])Regions[rc])[0];
                        else
                            gapBounds[i + 1] = theText.Length;
                    }
                    rc++;
                }
            }

            Regions.Clear();

            for (int i = 0; i < gapBounds.Length; i += 2)
            {
                Regions.Add(new int[] { gapBounds[i], gapBounds[i + 1], gapFlags[i] });
            }
        }

        /// <summary>
        /// Returns -1 if the offset lies inside a region, otherwise the start of the
        /// next region, or the text length if there is none.
        /// </summary>
        public int NextRegion(int offset)
        {
            // Returns the first region starting past offset, so this relies on Regions being
            // sorted by start.
            foreach (int[] range in Regions)
            {

                //If offset is inside a region then return -1
                if (range[0] <= offset && range[1] > offset)
                {
                    // Ends are exclusive, so an offset equal to range[1] is not inside.
                    return -1;
                }

                //If current region is beyond offset, 
                //return beginning of next region
                if (range[0] > offset)
                    return range[0];
            }
            return theText.Length;
        }

        private bool IgnoreAllButData
        {
            get { return ignoreAllButData; }
            set
            {
                // Only this flag rebuilds regions when changed after text is set, and the rebuild
                // uses the stored sub-regions.
                if (ignoreAllButData != value)
                {
                    ignoreAllButData = value;
                    if (theText != null)
                        IdentifyRegions(theText, subRegions);
                }
                else
                {
                    ignoreAllButData = value;
                }
            }
        }

        private bool IgnoreAllButScriptTags
        {
            get { return ignoreAllButScriptTags; }
            // Unlike IgnoreAllButData, changing these does not rebuild regions, so set them before
            // SetText.
            set { ignoreAllButScriptTags = value; }
        }

        private bool IgnoreNonLiterals
        {
            get { return ignoreNonLiterals; }
            set { ignoreNonLiterals = value; }
        }

        private bool IgnoreAllButAPIComments
        {
            get { return ignoreAllButAPIComments; }
            set { ignoreAllButAPIComments = value; }
        }

        /// <summary>
        /// Takes the index of an element in the string and returns the index of the next element after
        /// the end of the boundary, and sets up the IgnoreXML member appropriately.
        /// That way we can tell the SpellChecker to ignore or not ignore xml for the next element.
        /// </summary>
        override public int Following(int offset)
        {
            // The base result is only a candidate. The regions decide whether to keep it, jump to
            // a region's start, or return a region's end.
            int next = base.Following(offset);
            int startBoundary = -1;

            foreach (int[] range in Regions)
            {
                if (range[0] <= offset && range[1] > offset)
                {
                    // if the next advanced space is outside of this huge boundary
                    // then advance past it. otherwise jump past the huge brace 
                    startBoundary = range[1];
                    // The base position runs past the end of the region holding offset, so keep
                    // scanning and the next region returns that end.
                    if (next > range[1]) continue;

                    // The region's third entry sets whether XML is ignored while checking the next
                    // element.
                    IgnoreXML = range[2] == 1;
                    return next;
                }
                else if (startBoundary != -1)
                {
                    // we've passed a boundary and hit a new one. 
                    // advance the next one to this position and jump out
                    // if the next position is less than this boundary
                    return startBoundary;
                }
                else if (offset <= range[0])
                {
                    IgnoreXML = range[2] == 1;
                    // Offset lies before this region, so skip the gap up to its start.
                    return range[0];
                }
            }

            // Also reached when offset is in the last region and the base position passes its end.
            return theText.Length;
        }

        public ArrayList Regions
        {
            // Each entry is int[3]: start, exclusive end, and 1 if XML is ignored else 0. Callers
            // get the live list.
            get { return regions; }
        }

        ArrayList regions = new ArrayList();

        public override void SetText(string t)
        {
            IdentifyRegions(t, null);
            base.SetText(t);
        }

        public void SetText(RegionBoundary regions)
        {
            // Shares the other boundary's list rather than copying it, so changes to it are seen
            // whenever regions are rebuilt here.
            this.subRegions = regions.Regions;
            IdentifyRegions(regions.theText, this.subRegions);
            base.SetText(regions.theText);
        }

        /// <summary>
        /// Allows region boundaries of different types to be combined.
        /// </summary>
        /// <param name="regions">the regions to or with</param>
        public void Or(RegionBoundary regions)
        {
            int iCurrentStart, iCurrentEnd;
            int matchedIndex = -1;
            int insertIndex = 0;
            bool foundInsert = false;
            int ignoreXML = 0;
            int newIgnoreXML = 0;
            // Overlapping or touching ranges widen to their union, which takes the place of the
            // regions it covers. For example, existing [10,20) and incoming [20,25) give [10,25).
            foreach (int[] range in regions.Regions)
            {
                matchedIndex = -1;
                insertIndex = 0;
                iCurrentStart = range[0];
                iCurrentEnd = range[1];
                // A widened union keeps the incoming XML flag, while a range inside an existing
                // one takes that region's bounds and flag.
                newIgnoreXML = range[2];
                foundInsert = false;

                for (int i = 0; i < Regions.Count; i++)
                {
                    int[] currentRange = (int[])Regions[i];
                    int iStart = currentRange[0];
                    int iEnd = currentRange[1];
                    ignoreXML = currentRange[2];

                    if ((iCurrentStart <= iStart && iCurrentEnd >= iStart) ||
                        (iCurrentStart <= iEnd && iCurrentEnd >= iEnd))
                    {
                        if (iStart < iCurrentStart)
                            iCurrentStart = iStart;
                        if (iEnd > iCurrentEnd)
                            iCurrentEnd = iEnd;

                        matchedIndex = i;
                        Regions.RemoveAt(i--);
                    }
                    else if (iCurrentStart >= iStart && iCurrentEnd <= iEnd)
                    {
                        // region is in the middle. don't change boundaries 
                        iCurrentStart = iStart;
                        iCurrentEnd = iEnd;
                        newIgnoreXML = ignoreXML;
                        matchedIndex = i;
                        Regions.RemoveAt(i--);
                    }

                    // Without a match, the range goes before the first region starting after it,
                    // keeping start order.
                    if (iCurrentStart < iStart && matchedIndex == -1)
                        if (!foundInsert)
                        {
                            insertIndex = i;
                            foundInsert = true;
                        }
                }

                if (matchedIndex != -1)
                    insertIndex = matchedIndex;
                else if (!foundInsert)

                    insertIndex = Regions.Count;
                Regions.Insert(insertIndex, new int[3] { iCurrentStart, iCurrentEnd, newIgnoreXML });
            }
        }

        public void ResetRegionSettings()
        {
            // Only this first assignment can rebuild regions, and it does so while the other three
            // flags still hold their old values.
            IgnoreAllButData = false;
            IgnoreAllButScriptTags = false;
            IgnoreNonLiterals = false;
            IgnoreAllButAPIComments = false;
        }

        private void IdentifyRegions(string t, ArrayList subRegions)
        {
            // Each call replaces all regions.
            Regions.Clear();
            Regex regionPattern;
            // Flags are tested in this order. The first one set picks the pattern and the rest are
            // ignored.
            if (IgnoreAllButData)
            {
                // Singleline lets an element span lines, and the lazy quantifiers stop at the
                // nearest closing tag.
                regionPattern = new Regex("<data.*?>(.*?)</data", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            }
            else if (IgnoreAllButScriptTags)
            {
                regionPattern = new Regex(@"<script.*?>(.*?)</script", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            }
            else if (IgnoreAllButAPIComments)
            {
                // Captures only up to the first closing tag, so text after a nested element's end
                // tag is left out.
                regionPattern = new Regex(@"<(?:(?:summary)|(?:remarks)|(?:param)|(?:example)|(?:exception))[^>]*>(.*?)</", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            }
            else if (IgnoreNonLiterals)
            {
                if (Type == RegionBoundary.RegionType.CodeFileVB)
                    regionPattern = new Regex(@"(\"".*?\"")",
                        RegexOptions.IgnoreCase);
                else
                    regionPattern = new Regex(@"(?:(?<!@)\""(.*?(?<!\\))\"")" +
                        @"|(?:@\""(?<1>.*?)\"")",
                        RegexOptions.IgnoreCase);


            }
            else regionPattern = null;

            if (regionPattern != null)
            {
                MatchCollection mc = regionPattern.Matches(t);

                int iStart, iEnd;
                foreach (Match m in mc)
                {
                    iStart = m.Groups[1].Index;
                    // Group 1 holds the text to check, and the end is exclusive.
                    iEnd = m.Groups[1].Length + iStart;

                    //when sub-regions are given, only add the match if it
                    //lies inside one of them.

                    if (subRegions != null)
                    {
                        foreach (int[] range in this.subRegions)
                        {
                            // A match is kept only if it lies wholly inside a sub-region, with
                            // ends compared inclusively.
                            if (range[0] <= iStart && range[1] >= iEnd)
                                Regions.Add(new int[] { iStart, iEnd, IgnoreXML ? 1 : 0 });
                        }
                    }
                    else
                        Regions.Add(new int[] { iStart, iEnd, IgnoreXML ? 1 : 0 });
                }
            }
            else
            {
                // With no mode flag set, the whole text is one region.
                Regions.Add(new int[] { 0, t.Length, IgnoreXML ? 1 : 0 });
            }
        }

        internal static RegionBoundary CreateAPICommentsInstance(string text)
        {
            RegionBoundary rb = new RegionBoundary();
            rb.IgnoreAllButAPIComments = true;
            rb.IgnoreXML = true;
            rb.SetText(text);
            rb.Type = RegionBoundary.RegionType.APIComments;
            return rb;
        }
    }
}
