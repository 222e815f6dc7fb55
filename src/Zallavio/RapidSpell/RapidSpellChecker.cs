using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Runtime.CompilerServices;
using Zallavio.RapidSpell.Event;
using Zallavio.RapidSpell.FrameWorkSpecific;
using System.Text.RegularExpressions;

namespace Zallavio.RapidSpell
{
	/// <summary>
	/// This is the main spell checking engine, it contains methods to look up a word in a 
	/// dictionary and also to generate spelling suggestions.
	/// </summary>
	public class RapidSpellChecker : ICheckerEngine
	{
        public delegate void ChangeWordEventHandler(object sender, ChangeWordEventArgs e);
        ChangeWordEventHandler changeWord;
        /// <summary>
        /// Use this property to advise the RapidSpellChecker that you would like it to share
        /// its dictionaries with other instances of RapidSpellChecker. This dramatically
        /// cuts down on memory usage when you have multiple textboxes. 
        /// </summary>
        public bool ShareDictionary
        {
            get { return shareDictionary; }
            set 
            {
                shareDictionary = value;
            }
        }
        private static ArrayList sharedMainDictionary = null;
        private static ArrayList sharedReverseDictionary = null;
        private static object sharedDictionaryLock = new object();
        private UserDictionary _userDictionary = null;
        private Stream dictFileStream = null;
        public event ChangeWordEventHandler ChangeWord
        {
            // The event accessors are synchronized so that handlers can be added and removed from
            // different threads.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                changeWord = (ChangeWordEventHandler)Delegate.Combine(changeWord, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                changeWord = (ChangeWordEventHandler)Delegate.Remove(changeWord, value);
            }
        }
        internal class InvariantComparer : IComparer
        {
            private CompareInfo m_compareInfo;
            internal InvariantComparer()
            {
                m_compareInfo = CultureInfo.InvariantCulture.CompareInfo;
            }
            /// <summary>
            /// Strings compare by invariant culture so the sort order does not depend on the
            /// machine's culture. Any other type falls back to Comparer.Default.
            /// </summary>
            public virtual int Compare(Object a, Object b)
            {
                String sa = a as String;
                String sb = b as String;
                if (sa != null && sb != null)
                    return m_compareInfo.Compare(sa, sb);
                else
                    return Comparer.Default.Compare(a, b);
            }
        }

        /// <summary>
        /// Regular mechanism used to break the text into parts such that each part can be checked for spelling errors  
        /// </summary>
        public RegionBoundary wordIterator = new RegionBoundary(); 
        private int numWords; 
        private SuggestionComparer compare;
        private bool ignoreRtfCodes;
        private bool allowMixedCase;
        private BadWord currentBadWord;
        ArrayList mainDictionary = new ArrayList(100000); //about 178830 words in English with 100,000 being large enough
        ArrayList mainDicListPhonetic; //like mainDictionary, but contains phonetic versions (i.e Metaphone)
        ArrayList userDicList = new ArrayList(5000); //collection of words in user dictionary
        private bool includeUserDictionaryInSuggestions;
        private bool ignoreCapitalizedWords; 
        internal bool overrideEval;

        /// <summary>
        /// Word that are permanently banned from being offered as suggestions.
        /// </summary>
        protected string[] dontSuggest = {"fart", "farted", "farting", "farts", "fuck", "fuck-all", "fucked", "fucker", "fuckers", "fucking", "fucks", "fucked", "fucked-up", "shit"
		                                  , "shits", "shitted", "shitting", "piss", "pissed", "pisses", "pissing", "wank", "wanked", "wanking", "wanks", "arse",
                                          "arsehole", "arseholes", "arses", "ass-head", "asshole", "assholes", "ass's", "orgy", "orgies", "slut"};
        private InvariantComparer invariantComparer = new InvariantComparer();
        private int optimization = OPTIMIZE_FOR_SPEED;

        private static int OPTIMIZE_FOR_SPEED = 1;
        private static int OPTIMIZE_FOR_MEMORY = 2;

        /// <summary>
        /// Constant used to choose phonetic suggestions
        /// </summary>
        public static int PHONETIC_SUGGESTIONS=1; 
        /// <summary>
        /// Constant used to choose hashing suggestions
        /// </summary>
        public static int HASHING_SUGGESTIONS=2; 
 
        private int suggestionsMethod = HASHING_SUGGESTIONS; //phonetic or hashing suggestions 
        private bool ignoreWordsWithDigits = true;
        private bool ignoreWordsWithNoSuggestions; //remove words with no suggestion from the badwords list
        string loadedQryWrd="";
        private int wordStart;
        private int wordEnd;
        private ArrayList ignoreList;
        private ArrayList badWordList;
        private StringBuilder theText; //the text to be checked 
        private bool lookIntoHyphenatedText = true; //set to true if you wish to find occurances like anti-Catholicism in the lexicon without it having an entry in the Lexicon
        private bool checkOnlyAPIComments = false;
        private int radius = 80; //used to narrow down the number of suggestions to compare with calculated agreement
        public bool StoreIgnoreAlls; //whether to store ignore alls etc in user dictionary
        private DictReader dictReader = new DictReader();
        private bool shareDictionary;
        private bool suggestSplitWords=true; //if true SpellChecker will search for mispelled words (missing a space) in suggestions
        private bool warnDuplicates=true;
        private bool previousStoreIgnoreAlls;
        private string previousWord="";
        public UserDictionary userDictionary
        {
            get { return _userDictionary; }
            set { _userDictionary = value; }
        }
        public ArrayList IgnoreList
        {
            get { return ignoreList; }
            set { ignoreList = value; }
        }
        private string dictFilePath;
        private DictFile dictFile;
        private bool dictionaryIsLoaded = false;
	    private ArrayList reverseSortedDictionary;
        private ResourceDecoder resourceDecoder = new ResourceDecoder();

        public RapidSpellChecker()
        {
            // The date or time pattern makes forms like "12/05/99" or "10:30:15" count as known
            // words under the V2 parser.
            Init();
            IgnoreURLsAndEmailAddresses = true;
            AddIgnorePattern("[0-9]{1,2}[/|:][0-9]{1,2}[/|:][0-9]{1,2}");
        }

        /// <summary>
        /// When any instance is finalized, the static shared lists are set to null, so the next
        /// sharing instance that loads reads the lists again.
        /// </summary>
        ~RapidSpellChecker()
        {
            sharedMainDictionary = null;
            sharedReverseDictionary = null;
            mainDictionary = null;
            mainDicListPhonetic = null;
            userDicList = null;
            reverseSortedDictionary = null;
        }

        /// <summary>
        /// Set to true if mixed case words may be matched against their lower case form.
        /// </summary>
        public bool AllowMixedCase
        {
            get { return allowMixedCase; }
            set { allowMixedCase = value; }
        }

        /// <summary>
        /// Use this property to specify the location of the dictionary and its associated files.
        /// NOTE: This dictionary file is compiled using the Dictionary Compiling Tool 
        /// supplied with the RapidSpell and is distinct to the "semi-encrypted" dicttionaries
        /// specified by SetDictFileStream
        /// Do not use with SetDictFileStream
        /// </summary>
        public string DictFilePath
        {
            // Assigning a new path reloads the lexicon at once. An empty or null path falls back
            // to the built-in word list. The reverse and phonetic lists are dropped so that they
            // are rebuilt from the new source.
            set
            {
                if (dictFilePath != value)
                {
                    lock(this)
                    {
                        dictFilePath = value;
                        if (dictFilePath != null && dictFilePath != "")
                        {
                            dictFile = new DictFile(dictFilePath);
                        }
                        else
                        {
                            dictFile = null;
                        }
                        reverseSortedDictionary = null;
                        mainDicListPhonetic = null;
                        dictionaryIsLoaded = false;
                        LoadLexicon();
                    }
                }
            }
            get{ return dictFilePath;}
        }

        /// <summary>
        /// Ues this method to stipulate the stream of the "semi-encrypted" dictionaries you
        /// wish to use. Do not use with DictFilePath
        /// </summary>
        public void SetDictFileStream(Stream dictFileStream)
        {
            lock(this)
            {
                if (dictionaryIsLoaded)
                {
                    throw new InvalidOperationException("SetDictFileStream called after dictionary has been loaded.");
                }
                
                this.dictFileStream = dictFileStream;
            
                if (dictFileStream != null)
                {
                    dictFile = new DictFile(dictFileStream);
                }
                else
                {
                    dictFile = null;
                }
                
                // The reader is left open, because the same stream is read again for the reverse
                // list.
                this.dictReader.autoCloseReader = false;

                reverseSortedDictionary = null;
                dictionaryIsLoaded = false;
                LoadLexicon();
            }
        }

        /// <summary>
        /// Set to true if you wish the checker to search the compiled dictionary for 
        /// compounded words (two words put together)
        /// </summary>
        public bool CheckCompoundWords
        {
            get { return checkCompoundWords; }
            set { checkCompoundWords = value; }
        }
        private bool checkCompoundWords = false;

        /// <summary>
        /// Set to true if you wish the checker to suggeset separating words
        /// </summary>
        public bool SuggestSplitWords
        {
            get { return suggestSplitWords; }
            set { suggestSplitWords = value; }
        }

        /// <summary>
        /// If set to true, angle brackets will not be checked.
        /// </summary>
        public bool IgnoreXML 
		{
			get
			{
                return wordIterator.IgnoreXML;
			}
			set
			{
				wordIterator.IgnoreXML = value;
			}
		}

        /// <summary>
        /// Set to true if hyphenated words should be looked up as their separate parts.
        /// </summary>
        public bool LookIntoHyphenatedText
        {
            get { return lookIntoHyphenatedText; }
            set { lookIntoHyphenatedText = value; }
        }

        private LanguageType languageParser;
        /// <summary>
        /// Use this property to specify the language of the text to be checked, so that
        /// word parsing rules can be tailored for that language.
        /// </summary>
        public LanguageType LanguageParser
        {
            set 
            { 
                // Dutch uses the French parsing rules. Languages not listed keep the current
                // parsing rules, but their value is still stored.
                if (value==LanguageType.ENGLISH) 
                    wordIterator.LanguageParsing=SimpleTextBoundary.ENGLISH; 
                if (value==LanguageType.FRENCH) 
                    wordIterator.LanguageParsing=SimpleTextBoundary.FRENCH; 
                if (value==LanguageType.DUTCH)
                    wordIterator.LanguageParsing=SimpleTextBoundary.FRENCH;
                languageParser = value;
            }
            get { return languageParser; }
        }
        
        private void Init()
        {
            resourceDecoder = new ResourceDecoder();
            compare = new SuggestionComparer(this);
            badWordList = new ArrayList(100);
            ignoreList = new ArrayList(10);
        }
		
		/// <summary>
        /// LoadLexicon loads the sorted list of all words in the main dictionary
		/// </summary>
        private void LoadLexicon()
		{
			lock(shareDictionary ? sharedDictionaryLock : this)
			{
				if (dictionaryIsLoaded)
				{
					return;
				}
              
				mainDictionary = new ArrayList(100000);
				badWordList.Clear();
              
				if (dictFile == null)
				{
                    byte[] bytes = WordList.ReadAll("wordlist");
                    // With sharing on, the first instance to load fills the static list and later
                    // instances reuse it with its count. Wrapping it with ArrayList.Synchronized
                    // lets instances on other threads read it.
                    if (shareDictionary && sharedMainDictionary == null)
                    {
                        sharedMainDictionary = ArrayList.Synchronized(new ArrayList(100000));
                        numWords = resourceDecoder.DecodeWordList(sharedMainDictionary, bytes);
                    }
                    else if (!shareDictionary)
                    {
                        numWords = resourceDecoder.DecodeWordList(mainDictionary, bytes);
                    }
                    else
                    {
                        numWords = sharedMainDictionary.Count;
                    }
				}
				else 
				{	
                    if (shareDictionary && sharedMainDictionary == null)
                    {
                        sharedMainDictionary = ArrayList.Synchronized(new ArrayList(100000));
                        numWords = dictReader.ReadWordListStream(sharedMainDictionary, DictFile.WordList, dictFile, "UTF8");
                    }
                    else if (!shareDictionary)
                    {
                        numWords = dictReader.ReadWordListStream(mainDictionary, DictFile.WordList, dictFile, "UTF8");
                    }
                    else
                    {
                        numWords = sharedMainDictionary.Count;
                    }
				}
				dictionaryIsLoaded = true;
                // After this line a sharing instance points mainDictionary at the shared list, so
                // lookups go through the same object.
                if (shareDictionary) mainDictionary = sharedMainDictionary;
			}
		}
		
        /// <summary>
        /// LoadReverseList will store the reverse lexicon (e.g cat -> tac) in a sorted arraylist
        /// </summary>
		private void LoadReverseList()
		{
			lock(shareDictionary ? sharedDictionaryLock : this)
			{
				if (reverseSortedDictionary == null)
				{
                    if (!shareDictionary)
                    {
                        reverseSortedDictionary = new ArrayList(100000);
                    }
					if (dictFile == null)
					{
                        if (shareDictionary && sharedReverseDictionary == null)
                        {
                            sharedReverseDictionary = ArrayList.Synchronized(new ArrayList(100000));
                            if (numWords != resourceDecoder.DecodeWordList(sharedReverseDictionary, WordList.ReadAll("reverselist")))
                            {
                                throw new Exception("rlist.Length ("+reverseSortedDictionary.Count+")!= wlist.Length ("+numWords+")"+reverseSortedDictionary[0]);
                            }
                        }
                        else if (!shareDictionary)
                        {
                            if (numWords != resourceDecoder.DecodeWordList(reverseSortedDictionary, WordList.ReadAll("reverselist")))
                            {
                                throw new Exception("rlist.Length ("+reverseSortedDictionary.Count+")!= wlist.Length ("+numWords+")"+reverseSortedDictionary[0]);
                            }
                        }
					}
					else 
					{
						int numItems = 0;
                        if (shareDictionary && sharedReverseDictionary == null)
                        {
                            sharedReverseDictionary = ArrayList.Synchronized(new ArrayList(100000));
                            numItems = dictReader.ReadWordListStream(sharedReverseDictionary, DictFile.ReverseList, dictFile, "UTF8");
                        }
                        else if (!shareDictionary)
                        {
                            numItems = dictReader.ReadWordListStream(reverseSortedDictionary, DictFile.ReverseList, dictFile, "UTF8");
                        }
                        else
                        {
                            numItems = sharedReverseDictionary.Count;
                        }
                        if (numWords != numItems)
						{
							throw new Exception("rlist.Length ("+numItems+") != wlist.Length ("+numWords+")");
						}
					}
                    // As with the main list, a sharing instance points at the static reverse list.
                    if (shareDictionary) reverseSortedDictionary = sharedReverseDictionary;
				}
			}
		}
		
        /// <summary>
        /// ClearReverseList removes the reverse lexicon from RAM, for when you change the word lists mid-session
        /// </summary>
		private void ClearReverseList()
		{
			lock(this)
			{
				reverseSortedDictionary = null;
				dictionaryIsLoaded = false;
			}
		}

        /// <summary>
        /// AddWord adds a word to the SpellChecker's userdictionary as well as to its runtime memory
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        public bool AddWord(string word)
        {
            return AddWord(word, false);
        }

        /// <summary>
        /// AddWord adds a word to the SpellChecker's userdictionary as well as to its runtime memory
        /// The additional parameter is passed on to the user dictionary
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        public bool AddWord(string word, bool flag)
        {
            if (word == null)
                throw new ArgumentNullException("Null String passed to addWord() - ensure word parameter is not null.");
            IgnoreAll(word);
            if (userDictionary == null || !userDictionary.IsValid())
                return false;
            if (LookUpUserDictionary(word))
                return true;
            userDicList.Add(word);
            return userDictionary.AddWord(word, flag);
        }

        /// <summary>
        /// Determine whether the next word has a problem. This method returns null if no bad words are found. 
        /// </summary>
        /// <returns></returns>
        public virtual BadWord NextBadWord()
        {
            bool IsDuplicate = false;
            int marginLeft = 0;
            string word;
            int start = -1;
            int end = -1;
            word = GetNextWord();
            currentBadWord = null;
            if (word == null) return null;
            if (WarnDuplicates && previousWord.ToLower().Equals(word.ToLower()) && !WordIsDigits(previousWord))
            {
                // A repeat counts as a duplicate only if a space comes right before it and neither
                // a '.' nor a ',' appears in the up to 4 characters looking back from its start.
                // So "the the" is flagged, but "end. End" is not.
                marginLeft = (wordStart <= 4) ? wordStart : 4;
                // wordStart is at least 1 here, because a second word always follows the first.
                // The comparison ignores case, and a repeated number is never a duplicate.
                IsDuplicate = (theText[wordStart - 1] == ' ' && theText.ToString().LastIndexOf('.', wordStart, marginLeft)==-1 && theText.ToString().LastIndexOf(',', wordStart, marginLeft)==-1);
            }
            while ((!Flagged(word) || ignoreList.Contains(word)) && !IsDuplicate) 
            {
                previousWord = word;
                word=GetNextWord();
                if (word == null) { return null;}
                if (WarnDuplicates && previousWord.ToLower().Equals(word.ToLower()) && !WordIsDigits(previousWord))
                {
                    marginLeft = (wordStart <= 4) ? wordStart : 4;
                    IsDuplicate = (theText[wordStart - 1] == ' ' && theText.ToString().LastIndexOf('.', wordStart, marginLeft) == -1 && theText.ToString().LastIndexOf(',', wordStart, marginLeft) == -1);
                }
            } 
            previousWord = word;
            start = wordStart;
            end = wordEnd;
            // The stored bad word has its <...> tags removed, but its start and end still span the
            // original text including the tags.
            if (IgnoreXML)
            {
                int i;
                int ii;
                while ( (i = word.IndexOf('<')) > -1 && (ii=word.IndexOf('>', i))>-1)
                {
                    word = word.Substring(0, i) + word.Substring(ii + 1);
                }
            }
            if (!IsDuplicate)
            {
                this.currentBadWord=new BadWord(word, start, end); 
            }
            else
            {
                this.currentBadWord = new BadWord(word, start, end, BadWord.REASON_DUPLICATE); 
            }
            return this.currentBadWord;
        }

        /// <summary>
        /// Change the current badly spelt word in the text.
        /// </summary>
        /// <param name="newWord">The new word to be placed in the text</param>
        public void ChangeBadWord(string newWord)
        {
            if (newWord==null)
                throw new ArgumentNullException("Null String passed to changeBadWord() - ensure newWord parameter is not null");
            // A current bad word must exist: NextBadWord must have been called and must not have
            // returned null.
            if (CurrentBadWord == null || CurrentBadWord.StartPosition==-1 || CurrentBadWord.EndPosition==-1)
                throw new NoCurrentBadWordException("No word currently selected, use nextBadWord() first.");
            if (changeWord != null)
            {
                changeWord(this, new ChangeWordEventArgs(theText.ToString().Substring(CurrentBadWord.StartPosition, CurrentBadWord.EndPosition - CurrentBadWord.StartPosition), newWord, CurrentBadWord.StartPosition));
            }
			theText.Remove(CurrentBadWord.StartPosition, CurrentBadWord.EndPosition - CurrentBadWord.StartPosition);
            theText.Insert(CurrentBadWord.StartPosition, newWord);
            // The boundaries are rebuilt because the text length may have changed. wordEnd is set
            // just after the new word, so checking resumes after it and does not re-examine the
            // replacement.
            wordIterator =  RegionBoundary.RegenerateBoundary(theText.ToString(), wordIterator);
            wordEnd = CurrentBadWord.StartPosition + newWord.Length; 
        }
        
        /// <summary>
        /// The CurrentBadWord property holds a reference to the current badword that was
        /// obtained from the last invocation of NextBadWord(). 
        /// </summary>
        public BadWord CurrentBadWord
        {
            get
            {
                return currentBadWord;
            }
        }

        /// <summary>
        /// Set if you wish to skip words preceded by a backslash (rtf codes).
        /// </summary>
        public bool IgnoreRtfCodes
        {
            set { ignoreRtfCodes = value; }
            get { return ignoreRtfCodes; }
        }


        private bool isWebPage;
        public bool IsWebPage { get { return isWebPage; }
            set { 
                isWebPage = value;
                if (isWebPage) 
                {
                    isCodeFile = false; isRESXFile = false;
                }
            } }

        private bool isCodeFile;
        public bool IsCodeFile
        {
            get { return isCodeFile; }
            set { isCodeFile = value;
                if (isCodeFile) {
                    isWebPage = false; isRESXFile = false; } 
            }
        }

        private bool isCodeFileVB;
        /// <summary>
        /// Used for VB code because comments are a bit different from C#
        /// </summary>
        public bool IsCodeFileVB
        {
            get { return isCodeFileVB; }
            set { isCodeFileVB = value;
                if (isCodeFileVB) {
                    isWebPage = false; isRESXFile = false; } 
            }
        }
        private bool isRESXFile;
        public bool IsRESXFile
        {
            get { return isRESXFile; }
            set { 
                isRESXFile = value;
                if (isRESXFile) {
                    isWebPage = false; isCodeFile = false; } 
            }
        }

        /// <summary>
        /// This method takes the supplied text and sets the RapidSpellChecker's pointer
        /// to the given position in the text, then pre-checks the text.
        /// </summary>
        /// <param name="text">Text to be checked</param>
        /// <param name="startPosition">Position within the text to start checking from (0 to start from beginning)</param>
        public void Check(string text, int startPosition)
        {
            if (text == null)
                 throw new ArgumentNullException("Null String passed to check() - ensure text parameter is not null.");
            LoadLexicon();  // so it's all ready for when we ned it
            if (previousStoreIgnoreAlls != StoreIgnoreAlls && userDictionary != null)
            {
                // Without a user dictionary there is nothing to read again; SetUserDictionary
                // reads one with the setting of the time.
                userDictionary.ReadAll(userDicList, StoreIgnoreAlls);
                previousStoreIgnoreAlls = StoreIgnoreAlls;
            }
            this.previousWord = "";
            if (startPosition < 0)
            {
                startPosition = 0;
            }
            wordStart = startPosition;
            wordEnd = wordStart;
            theText = new StringBuilder(text);
            
            // Only one text mode applies, with API comments taking priority, then web page, C#, VB
            // and RESX. Plain text reuses the existing iterator after resetting its region
            // settings.
            if (CheckOnlyAPIComments)
            {
                this.wordIterator = RegionBoundary.CreateAPICommentsInstance(text);
            }
            else if (IsWebPage)
            {
                this.wordIterator = RegionBoundary.CreateWebPageInstance(text);
            }
            else if (IsCodeFile)
            {
                 this.wordIterator = RegionBoundary.CreateCodeFileInstance(text);
            }
            else if (IsCodeFileVB)
            {
                this.wordIterator = RegionBoundary.CreateCodeFileVBInstance(text);
            }
            else if (IsRESXFile)
            {
                this.wordIterator = RegionBoundary.CreateRESXFileInstance(text);
            }
            else
            {
                wordIterator.ResetRegionSettings();
                wordIterator.SetText(text);
            }
            PreCheck();
            SetPosition(startPosition);
        }

        /// <summary>
        /// This method takes the supplied text and prepares it for checking
        /// </summary>
        /// <param name="text">Text to be checked</param>
        public void Check(string text)
        {
            if (text == null)
                throw new Exception("Null String passed to check() - ensure text parameter is not null.");
            Check(text, 0);
        }

        /// <summary>
        ///	FindSuggestions determines suggestions to replace the current
        ///	bad word detected, using its position within the input text.
        /// </summary>
        public ArrayList FindSuggestions()
        {
            ArrayList toReturn;
            lock(this)
            {
                if (CurrentBadWord == null || CurrentBadWord.StartPosition==-1 || CurrentBadWord.EndPosition==-1)
                    throw new NoCurrentBadWordException("No word currently selected, use nextBadWord() first.");
                toReturn = FindSuggestions(theText.ToString().Substring(CurrentBadWord.StartPosition, CurrentBadWord.EndPosition - CurrentBadWord.StartPosition));
            }
            return toReturn;
        }

		#region support for searching word suggestions
		private int takenCount;
		private int maxScore;
        private int tail;
		private int smallestDistance;
		private int distance;
		private double agreement;
		private int[] taken = new int[15];
		private bool isTaken;
		private int qryLenI;
		private double qryLen;
		private int chosenCharPos;
		private int lastClose=-1;
		private int tally;
		#endregion

        private string URLAndEmailEx = "[a-zA-Z0-9]+(?:[a-zA-Z0-9\\-\\.]+)?\\.(?:au|ca|biz|com|coop|edu|gov|mil|net|org|ac|co|uk|us|COM|EDU|GOV|NET|ORG|AC){1,2}";

        private bool ignoreURLsAndEmailAddress;
        /// <summary>
        /// Set to true if you with the checker to ignore urls in the text
        /// </summary>
        public bool IgnoreURLsAndEmailAddresses
        {
            get { return ignoreURLsAndEmailAddress; }
            set {
                this.ignoreURLsAndEmailAddress = value;
                if (ignoreURLsAndEmailAddress)
                {
                    AddIgnorePattern(URLAndEmailEx);
                }
                else
                {
                    RemoveIgnorePattern(URLAndEmailEx);
                }
            }
        }

        /// <summary>
        /// V2 was a rewrite of the way the checker deals with text, it is mostly to do with 
        /// language interpretation, it recognises other punctuation besides whitespace as
        /// word boundaries. It can also deal with other wierd things like URLs and email 
        /// addresses and ignores numbers in the format XX/YY/ZZ etc.
        /// </summary>
        public bool V2Parser
        {
            get { return wordIterator.V2Parser; }
            set { wordIterator.V2Parser = value; }
        }

        /// <summary>
        /// Use this method to specify which word suggestion method to use.
        /// Choose bewteen PHONETIC_SUGGESTIONS and HASHING_SUGGESTIONS.
        /// </summary>
        /// <param name="method"></param>
        public void SetSuggestionsMethod(int method)
        {
            if (method == PHONETIC_SUGGESTIONS || method == HASHING_SUGGESTIONS)
                suggestionsMethod = method;
        }
        /// <summary>
        /// Returns the current suggestion method
        /// </summary>
        /// <returns></returns>
        public int GetSuggestionsMethod()
        {
            return suggestionsMethod;
        }

        /// <summary>
        /// Sets the parameter that specifies whether to include user dictionary entries in 
        /// the suggestions lists
        /// </summary>
        /// <param name="v"></param>
        public void SetIncludeUserDictionaryInSuggestions(bool v)
        {
            includeUserDictionaryInSuggestions = v;
        }
        /// <summary>
        /// Gets the parameter that specifies whether to include user dictionary entries in 
        /// the suggestions lists.
        /// </summary>
        /// <returns></returns>
        public bool GetIncludeUserDictionaryInSuggestions()
        {
            return includeUserDictionaryInSuggestions;
        }
        /// <summary>
        /// Sets the parameter that tells the spellchecker whether to accept words
        /// written all in capitals
        /// </summary>
        /// <param name="v"></param>
        public void SetIgnoreCapitalizedWords(bool v)
        {
            ignoreCapitalizedWords = v;
        }
        /// <summary>
        /// Returns the parameter that tells the spellchecker whether to accept words
        /// written all in capitals
        /// </summary>
        /// <returns></returns>
        public bool GetIgnoreCapitalizedWords()
        {
            return ignoreCapitalizedWords;
        }
        /// <summary>
        /// Sets the radius to consider when searching for words to compare with. For instance
        /// if a radius of 80 is specified, then the number of words that the checker will pay attention 
        /// to during its comparison algorithm is 160 (80 words either side of the misspelled word,
        /// in alphebetical order) - a good trade off between speed and accuracy. This is not
        /// used by the phonetic suggestion method.
        /// </summary>
        /// <param name="w"></param>
        public void SetConsiderationRange(int w)
        {
            if (w > 1)
            {
                radius = w;
            }
        }
        /// <summary>
        /// Gets the radius to consider when searching for words to compare with. 
        /// </summary>
        /// <returns></returns>
        public int GetConsiderationRange()
        {
            return radius;
        }
        /// <summary>
        /// Sets whether or not to consider hyphenated words (i.e. words of the form aaa-bbb)
        /// as seperate words.
        /// </summary>
        /// <param name="f"></param>
        public void SetSeparateHyphenWords(bool f)
        {
            wordIterator.SeparateHyphenWords = f;
        }
        /// <summary>
        /// Gets flag that determines whether to separate hyphenated words.
        /// </summary>
        /// <returns></returns>
        public bool GetSeparateHyphenWords()
        {
            return wordIterator.SeparateHyphenWords;            
        }

        /// <summary>
        /// The SpellChecker instance considers any two identical words in a row to be a 
        /// duplicated word problem - set WarnDuplicates to false to remove this check
        /// </summary>
        public bool WarnDuplicates
        {
            get { return warnDuplicates; }
            set { warnDuplicates = value; }
        }

        /// <summary>
        /// Set if you want instances of RapidSpell to ignore all words containing digits
        /// (default to true)
        /// </summary>
        public bool IgnoreWordsWithDigits
        {
            set
            {
                ignoreWordsWithDigits = value;
            }
            get
            {
                return ignoreWordsWithDigits;
            }
        }

        /// <summary>
        /// The WordStart property returns an int indicating the position in the text
        /// after the previous call to GetNextWord() where the word started.
        /// </summary>
        internal int WordStart
        {
            get { return wordStart;}
        }

        /// <summary>
        /// The WordEnd property returns an int indicating the position in the text
        /// after the previous call to GetNextWord() where the word ended.
        /// </summary>
        internal int WordEnd
        {
            get { return wordEnd; }
        }

		internal int ignorePatternEndPtr = 0;
		internal string[] ignorePatternStrings = new string[20];
		internal Regex[] ignorePatternRegexs = new Regex[20];
        /// <summary>
        /// Adds a regular expression; words matching it are not reported as bad words.
        /// </summary>
        public void AddIgnorePattern(string p)
		{
			this.badWordList.Clear(); // gotta clear the badList, to force it to reconsider the word (because the pattern may now allow it to be ignored)
			ignorePatternStrings[ignorePatternEndPtr] = p; 
			ignorePatternRegexs[ignorePatternEndPtr] = new Regex(p, RegexOptions.Compiled);
			if (ignorePatternEndPtr < 19) ignorePatternEndPtr++;
		}

        public void RemoveIgnorePattern(string p)
        {
            this.badWordList.Clear(); // gotta clear the badList, to force it to reconsider the word
            // The arrays are rebuilt without the removed entry and copied back over the start of
            // the arrays.
            ArrayList al = new ArrayList(ignorePatternStrings);
            ArrayList ar = new ArrayList(ignorePatternRegexs);
            int index = al.IndexOf(p);
            if (index >= 0)
            {
                al.RemoveAt(index);
                ar.RemoveAt(index);
                al.CopyTo(ignorePatternStrings);
                ar.CopyTo(ignorePatternRegexs);
                if (ignorePatternEndPtr > 0) ignorePatternEndPtr--;
            }
        }

        public bool CheckOnlyAPIComments
        {
            get
            {
                return checkOnlyAPIComments;
            }
            set
            {
                this.checkOnlyAPIComments = value;
            }
        }

        public System.Collections.ArrayList noSuggestionWords = new ArrayList();

        /// <summary>
        /// Look for the supplied query in the dictionary and in the user dictionary
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <param name="query"></param>
        /// <returns></returns>
        public virtual bool LookUp(string query)
        {
            if (query == null)
                throw new ArgumentNullException("Null String passed to LookUp() - ensure query parameter is not null.");
            lock(this)
            {
                if (LookUpMainDictionary(query)) return true;
                if (LookUpUserDictionary(query)) return true;
                if (checkCompoundWords) return FindCompoundWords(query, null); //compound words
                return false;
            }
        }

        /// <summary>
        /// Determines whether text represents words compounded into one
        /// </summary>
        /// <param name="text"></param>
        /// <param name="subwords"></param>
        /// <returns></returns>
        public bool FindCompoundWords(string text, IList subwords)
        {
            string subword;
            int minimumCompoundLength = 2;
            if (LanguageParser == LanguageType.DUTCH) minimumCompoundLength =3;

            // Prefixes and remainders must be longer than the minimum, which is 2, or 3 for Dutch.
            // With the minimum of 2, "sunflower" tries prefixes of length 9 down to 3, and "sun" +
            // "flower" succeeds.
            for (int i = text.Length ; i > minimumCompoundLength ; i--)
            {
                if (LookUpMainDictionary(text.Substring(0,i)) || LookUpUserDictionary(text.Substring(0,i)))
                {
                    subword = text.Substring(i);
                    if (LanguageParser == LanguageType.GERMAN && subword.Length > 0)
                    {
                        // German remainders are looked up with a capital first letter, so a noun
                        // inside a compound is matched in its dictionary form.
                        subword = Char.ToUpper(subword[0]) + subword.Substring(1);
                    }
                    // A remainder too short to stand alone is not looked up directly. It can still
                    // succeed only through the recursive split below, which requires longer parts.
                    if ((text.Length - i) > minimumCompoundLength)
                    {
                        if (LookUpMainDictionary(subword) || LookUpUserDictionary(subword))
                        {
                            if (subwords != null)
                            {
                                subwords.Add(subword);
                                subwords.Add(text.Substring(0,i));
                            }
                            return true;
                        }
                    }
                    // This recursion splits the remainder further. A word made of three or more
                    // parts succeeds only if every piece is found.
                    if (FindCompoundWords(subword, subwords))
                    {
                        if (subwords != null) subwords.Add(text.Substring(0, i));
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds all anagrams of a given word. 
        /// </summary>
        /// <param name="word">Word to find anagrams for</param>
        /// <param name="anagrams">ArrayList to add anagrams (strings) to</param>
        public void FindAnagrams(string word, IList anagrams)
        {
            int numPermutations;
            Permuter perm = new Permuter(word.Length);
            StringBuilder sBuffer = new StringBuilder(word,word.Length);

            numPermutations = perm.GetNumberOfPermutations();

            for (int i=0; i < numPermutations; i++)
            {
                for(int j = 0; j < perm.GetPermutation(i).Length; j++)
                {
                    // Permutation entries are treated as 1-based positions in the word, hence the
                    // minus 1.
                    sBuffer[j] = word[perm.GetPermutation(i)[j]-1];
                }
                // LookUp also accepts user-dictionary words and, when enabled, compound words, so
                // these count as anagrams too. The original word is included if it is itself a
                // known word.
                if (LookUp(sBuffer.ToString()))
                {
                    if (!anagrams.Contains(sBuffer.ToString()))
                    {
                        bool dontSuggestWord=false;
                        for(int ii=0;ii<dontSuggest.Length;ii++)
                        {
                            if (sBuffer.ToString().Equals(dontSuggest[ii]))
                            {
                                dontSuggestWord=true;
                            }
                        }
                        if(!dontSuggestWord)
                        {
                            anagrams.Add(sBuffer.ToString());
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Set the text-file contianing the userdictionary (i.e., the file in which words added 
        /// to dictionary are written to). 
        /// </summary>
        /// <param name="userDictionaryFile">The absolute path to the userDictionary file</param>
        public void SetUserDictionary(string userDictionaryFile)
        {
            if (userDictionaryFile == null || userDictionaryFile.Equals(""))
            {
                userDictionary = null;
                return;
            }
            userDictionary = new UserDictionary(userDictionaryFile);
            userDictionary.ReadAll(userDicList, StoreIgnoreAlls);
            previousStoreIgnoreAlls = StoreIgnoreAlls;
        }

        /// <summary>
        /// Set the UserDictionary instance that you would like the SpellChecker to use
        /// </summary>
        /// <param name="userDictionary"></param>
        public void SetUserDictionary(UserDictionary userDictionary)
        {
            if (userDictionary == null) throw new ArgumentNullException("Null UserDictionary object passed to SetUserDictionary().");
            this.userDictionary = userDictionary;
            this.userDictionary.ReadAll(userDicList, StoreIgnoreAlls);
        }

        /// <summary>
        /// Returns the word with its first character in upper case.
        /// </summary>
        private string MakeCap(string word)
        {
            if (word.Length > 1)
            {
                word = word.ToUpper()[0] + word.Substring(1);
            }
            else
            {
                word = word.ToUpper();
            }
            return word;
        }

        /// <summary>
        /// Looks up the word "word" and writes the result to the console.
        /// </summary>
        /// <param name="args">Not used.</param>
        public static void Main(string[] args)
        {
            RapidSpellChecker test = new RapidSpellChecker();
            Console.WriteLine(test.LookUp("word"));
        }

        /// <summary>
        /// Returns true if the word contains any digit.
        /// </summary>
        /// <param name="w">String to test</param>
        /// <returns>true if the string has a digit</returns>
        private bool WordHasDigits(string w)
        {
            for (int i = 0; i < w.Length; i++)
            {
                if (char.IsDigit(w[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks only for pure numbers
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        private bool WordIsDigits(string w)
        {
            for (int i = 0; i < w.Length; i++)
            {
                if (!char.IsDigit(w[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Words of 2 letters or fewer count as having suggestions without a search.
        /// </summary>
        private bool WordHasSuggestions(String word)
        {
            if (word.Length <= 2)
                return true;

            return FindSuggestions(word).Count > 0;
        }

        public bool IgnoreWordsWithNoSuggestions
        {
            get { return ignoreWordsWithNoSuggestions; }
            set { ignoreWordsWithNoSuggestions = value; }
        }

        public ArrayList NoSuggestionWords
        {
            get { return noSuggestionWords; }
        }

        /// <summary>
        ///	Pre-checks all words in the text and stores any bad words found in badWordList.
        /// </summary>
        private void PreCheck() 
        {
            string word;
            while ((word=GetNextWord()) != null) 
            {
                // A word already flagged is not looked up again, so each distinct spelling is
                // examined once.
                if (badWordList.Contains(word) || LookUpMainDictionary(word)) continue;
                if ((IgnoreWordsWithDigits && WordHasDigits(word))) continue;
                // Pure numbers are always skipped, even when IgnoreWordsWithDigits is false.
                if (WordIsDigits(word) )
                {
                    continue;
                }
                else
                {
                    // WordHasSuggestions runs a full suggestion search, so this option makes
                    // PreCheck considerably slower. Words of 2 letters or fewer always count as
                    // having suggestions.
                    if (ignoreWordsWithNoSuggestions && !WordHasSuggestions(word)) { noSuggestionWords.Add(word); continue; }
                    badWordList.Add(word);
                }
            }
            Reset();
            // The loop runs over a clone because entries are removed from badWordList as it goes.
            // User-dictionary and compound-word checks run only on the flagged words, not on every
            // word.
            foreach (String key in (ArrayList)badWordList.Clone())
            {
                if (LookUpUserDictionary(key))
                    badWordList.Remove(key);
                else if (checkCompoundWords) //words compounded of dictionary words are not bad words
                {
                    if (FindCompoundWords(key, null))
                    {
                        badWordList.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Reset moves the position back to the start of the text.
        /// </summary>
        private void Reset() 
        {
			SetPosition(0);
        }
		
		/// <summary>
		/// Sets the position in the text from which the checker continues
		/// </summary>
		/// <param name="pos">Position in the text</param>
		public void SetPosition(int pos)
		{
			// The position is clamped to [0, text length]. Only wordEnd is set, because
			// GetNextWord starts from there.
			if( pos < 0 ) pos = 0;
			if( pos > theText.Length ) pos = theText.Length;
			wordEnd = pos; 
		}

        /// <summary>
        /// Builds a list of the phonetic equivalents of the words in the lexicon, used
        /// for phonetic suggestions.
        /// </summary>
        private void GeneratePhoneticList()
        {
            // One Metaphone code is stored per word, at the same index as in mainDictionary.
            mainDicListPhonetic = new ArrayList(160000);
            for (int i = 0; i < numWords; i++)
            {
                mainDicListPhonetic.Add(PhoneticsProcessor.MetaPhone((string)mainDictionary[i]));
            }

        }

        /// <summary>
        /// Returns a string representing the amended text. This method should be used after
        /// changes have been made in the text to get the changed text.
        /// </summary>
        /// <returns></returns>
        public string GetAmendedText()
        {
            if (theText != null)
            {
                return theText.ToString();
            }
            else return null;
        }

        /// <summary>
        /// The ignoreAll method adds a word to the ignore-all list for the duration
        /// of the spell-checking session.
        /// </summary>
        /// <param name="word">The string to be added to the ignore-all list whose 
        /// contents are not checked during a particular spell-checking session.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown if passed a null string as an argument.</exception>
        public void IgnoreAll(String word)
        {
            if (word == null)
                throw new ArgumentNullException("Null String passed to ignoreAll() - ensure word parameter is not null.");
            ignoreList.Add(word);
        }

        /// <summary>
        /// Lookup a word in the lexicon
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        protected virtual bool LookUpMainDictionary(string query) 
        {
			LoadLexicon();
            if (query.Length <= 1)
            {
                return true;
            }
            // With IgnoreXML, every <...> span is cut out before lookup. For example,
            // "wo<b>rd</b>" is looked up as "word".
            if (IgnoreXML)
            {
                int i;
                int ii;
                while ( (i = query.IndexOf('<')) > -1 && (ii=query.IndexOf('>', i))>-1)
                {
                    query = query.Substring(0, i) + query.Substring(ii + 1);
                }
            }
            // An all-caps word is accepted at once when capitalised words are ignored. Otherwise,
            // after an exact try, it is retried with only its first letter kept upper case:
            // "PARIS" is looked up as "Paris" and then as "paris".
            if (isAllCaps(query))
            {
                if (ignoreCapitalizedWords)
                {
                    return true;
                }
                if(mainDictionary.BinarySearch(query,invariantComparer)>=0)
                {
                    return true;
                }
                query = query[0]+query.Substring(1).ToLower();
            }
            if(mainDictionary.BinarySearch(query,invariantComparer)>=0)
            {
                return true;
            }
            // A mixed-case word such as "HeLLo" is only compared in lower case when AllowMixedCase
            // is set. Plain words like "Hello" are always compared in lower case.
            if (!isMixedCase(query) || allowMixedCase)
            {
                if(mainDictionary.BinarySearch(query.ToLower(),invariantComparer) >= 0)
                {
                    return true;
                }
            }
            if (wordIterator.V2Parser)
            {
                int index;
                // V2 splits at the first '/', '\' or '-' and accepts the word if both sides are
                // known, so "and/or" passes. Hyphens are skipped here when LookIntoHyphenatedText
                // is false.
                for (int i = 0; i < 3; i++)
                {
                    if ((index = query.IndexOf("/\\-"[i])) > -1)
                    {
                        if ("/\\-"[i] == '-' && !lookIntoHyphenatedText)
                            continue;
                        if (LookUpMainDictionary(query.Substring(0, index)) && LookUpMainDictionary(query.Substring(index + 1)))
                            return true;
                    }
                }

                // Ignore patterns only take effect under the V2 parser. Only the first
                // ignorePatternEndPtr slots are tested.
                for (int i = 0; i < ignorePatternEndPtr; i++)
                {
                    if (ignorePatternRegexs[i].IsMatch(query))
                    {
                        return true;
                    }
                }
            }
            else if (lookIntoHyphenatedText)
            {
                int i=0;
                if ((i = query.IndexOf('-')) > -1)
                {
                    // This is the non-V2 path, which splits at the first hyphen only. The right
                    // side is looked up again, so "well-to-do" is checked piece by piece.
                    return LookUpMainDictionary(query.Substring(0, i)) && LookUpMainDictionary(query.Substring(i+1));
                }
            }
            return false;
        }

        /// <summary>
        /// Lookup a word in the userdictionary
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        protected virtual bool LookUpUserDictionary(string query) 
        {
            if (query == null)
                return false;
            if (query.Length <= 1)
            {
                return true;
            }
            if (IgnoreXML)
            {
                int i;
                int ii;
                while ( (i = query.IndexOf('<')) > -1 && (ii=query.IndexOf('>', i))>-1)
                {
                    query = query.Substring(0, i) + query.Substring(ii + 1);
                }
            }

            if (userDictionary != null && userDictionary.IsValid())
            {
                for (int i = 0; i < userDicList.Count; i++)
                {
                    if (((string)userDicList[i]).Equals(query))
                    {
                        return true;
                    }
                    // A word with capitals also matches a lower-case user entry, but a lower-case
                    // query never matches a capitalised entry.
                    if (!query.Equals(query.ToLower()))
                    {
                        if(((string)userDicList[i]).Equals(query.ToLower()))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the character at offset is escaped by a backslash that is
        /// not itself escaped.
        /// </summary>
        private bool charIsEscaped(string text, int offset)
        {
            if (offset > 0 && text[offset - 1] == '\\' && !charIsEscaped(text, offset - 1))
            {
                return true;
            }
            return false;
        }
    
        /// <summary>
        /// Looks to the number of quotes and the location of the last @ sign to determine
        /// whether a quote mark at a particular location in the text is escaped.
        /// </summary>
        /// <param name="nQuotes"></param>
        /// <param name="posQuote"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool quoteIsEscaped(int nQuotes, int posQuote, string text)
        {
            bool ret = false;
            if (nQuotes / 2.0 == System.Math.Round(nQuotes / 2.0))
            {
                int atPos=text.LastIndexOf('@', posQuote);
                if (atPos > -1 )
                {
                    ret = true;
                    for (int i = atPos + 1; i < posQuote; i ++)
                    {
                        if (text[i] != ' ') ret = false; 
                    }
                }
                else
                {
                    ret = false;
                }
            }
            else
            {
                ret = false; 
            }
            return ret;
        }
        /// <summary>
        /// Get the next word in the text to be checked. This recursively skips the 
        /// non-word parts it comes across.
        /// </summary>
        /// <returns> The next word in the text being checked, or null if the end of the
        /// text has been reached. </returns>
        internal string GetNextWord() 
        {
            int tpos = wordIterator.NextRegion(wordEnd);
			// NextRegion returns -1 when no region jump is needed, and the current position is
			// then kept.
			if (tpos != -1) wordEnd = tpos;
				
            wordStart = wordEnd;

            if (wordEnd < wordIterator.Last()) 
            {
				wordEnd = wordIterator.Following(wordEnd);
				if( (wordEnd - wordStart ) <=0 || !char.IsLetterOrDigit(theText[wordStart]) || (ignoreRtfCodes && wordStart > 0 && theText[wordStart-1]=='\\')) // skip '\'s 
                {
                    return GetNextWord();
				}
                return theText.ToString().Substring(wordStart, wordEnd - wordStart);
            } 
			else 
			{
                return null;
	        }
        }
        /// <summary>
        /// Determines whether a given word has been set as a bad word in the 
        /// engine's cache.
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        internal bool Flagged(string word) 
        {
            if (badWordList.Contains(word))
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Determines whether s contains no lowercase letters.
        /// </summary>
        /// <param name="s">The Sting we wish to test whether or not it is all CAPs</param>
        /// <returns></returns>
        private bool isAllCaps(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (char.IsLower(s[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Determine whether the given string has mixed case
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private bool isMixedCase(string s)
        {
            bool hadUpper = false;
            bool hadLower = false;
            int first = (Char.IsUpper(s[0])) ? 1 : 0;
            for (int i = first; i < s.Length; i++)
            {
                if (Char.IsLower(s[i]))
                {
                    hadLower = true;
                    if (hadUpper)
                        return true;
                }
                else if (Char.IsUpper(s[i]))
                {
                    hadUpper = true;
                    if (hadLower)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds suggestions for the given word.
        /// </summary>
        /// <param name="word">The word to suggest changes to</param>
        /// <returns>An ArrayList containing suggested</returns>
        public ArrayList FindSuggestions(string word)
        {
            lock (this)
            {
                int dw, ds;
                bool dontSuggestWord = false;
                string dictWord = word;
                bool capsFirst;
                bool capsAll = true;
                if (word == null)
                    throw new ArgumentNullException("Null String passed to findSuggestions() - ensure word parameter is not null.");
                LoadLexicon();

                ArrayList sugList = new ArrayList(12);
                // An empty word returns an empty list before word[0] is read below.
                if (word.Equals(""))
                {
                    return sugList;
                }
                if (IgnoreXML)
                {
                    int i;
                    int ii;
                    while ((i = word.IndexOf('<')) > -1 && (ii = word.IndexOf('>', i)) > -1)
                    {
                        word = word.Substring(0, i) + word.Substring(ii + 1);
                    }
                }
                capsFirst = true;
                capsAll = true;
                // Only the first character decides capsFirst. capsAll additionally requires every
                // character to be upper case, so "TEH" is all caps and "TEh" is not.
                if (word.ToLower()[0] == word[0])
                {
                    capsFirst = false;
                }
                if (word.Length > 1)
                {
                    if (capsFirst)
                    {
                        for (int i = 0; i < word.Length; i++)
                        {
                            capsAll = capsAll && Char.IsUpper(word, i);
                        }
                    }
                }
                // For a capitalised query, suggestions are found for the lower-case form and then
                // recased. For example, "Teh" gives "The" and "TEH" gives "THE". The hashing or
                // phonetic search below then runs again on the original word.
                if (capsFirst)
                {
                    sugList = FindSuggestions(word.ToLower());
                    for (int i = 0; i < sugList.Count; i++)
                    {
                        if (!capsAll)
                        {
                            sugList[i] = Char.ToUpper(((string)sugList[i])[0]) + ((string)sugList[i]).Substring(1);
                        }
                        else
                        {
                            sugList[i] = ((string)sugList[i]).ToUpper();
                        }
                    }
                    // Split suggestions for capitalised words are built here, using the original
                    // casing. The later split block skips capitalised words.
                    if (SuggestSplitWords) 
                    {
                        ArrayList reverseHolder = new ArrayList(3);
                        StringBuilder compoundWordReassembler = new StringBuilder("");
                        if (FindCompoundWords(word, reverseHolder))
                        {
                            // FindCompoundWords adds parts from the end of the word first, so
                            // reading the list backwards restores text order. "sunflower" gives
                            // ["flower", "sun"], which reads back as "sun flower".
                            for (int i = reverseHolder.Count - 1; i >= 0; i--)
                            {
                                compoundWordReassembler.Append((String)reverseHolder[i]).Append(" ");
                            }
                            // The trailing space appended after the last part is removed here.
                            if (compoundWordReassembler.Length > 1)
                            {
                                compoundWordReassembler.Remove(compoundWordReassembler.Length - 1, 1);
                                if (!sugList.Contains(compoundWordReassembler.ToString()))
                                {
                                    sugList.Add(compoundWordReassembler.ToString());
                                }
                            }
                        }
                    }
                }
                // The hashing method only compares against a window of the dictionary. It takes 2
                // × radius words around the query's alphabetical position plus 2 × radius words
                // around its reverse-sorted position, so words with the same start or the same
                // ending are both considered.
                if (suggestionsMethod == HASHING_SUGGESTIONS)
                {
					ArrayList sList=null;
					// In the memory mode the whole main dictionary is scanned and no reverse list
					// is loaded.
					if (optimization == OPTIMIZE_FOR_MEMORY)
					{
						sList = mainDictionary;
					}
					else
					{
						if (reverseSortedDictionary==null)
						{
							LoadReverseList();
						}

						// A missed BinarySearch returns the bitwise complement of the insertion
						// point. Negating it gives a positive index close to where the word would
						// sort.
						dw = mainDictionary.BinarySearch(word, invariantComparer);
						if (dw < 0)
						{
							dw*=-1;
						}
					
						// The reverse list must be sorted by ReverseSorter for this search to find
						// the neighbourhood of words sharing the query's ending.
						ds = reverseSortedDictionary.BinarySearch(word, new ReverseSorter());
						if (ds < 0)
						{
							ds*=-1;
						}
						// The index is clamped so that the window [dw - radius, dw + radius) stays
						// inside the list. With radius 80 and 1000 words, dw = 990 becomes 920 and
						// the window covers words 840 to 999.
						if (dw > (numWords - radius)) dw = (numWords - radius);
						if (dw < radius) dw=radius;
						int windowSize = (radius * 2);
						
						// For a dictionary smaller than the window, windowSize is cut so that
						// GetRange does not run past the end.
						if (windowSize > mainDictionary.Count) windowSize = mainDictionary.Count - (dw-radius);
						
						sList = new ArrayList(mainDictionary.GetRange(dw-radius,windowSize));
						
						// This applies the same clamping as dw, but to the reverse list, whose
						// count LoadReverseList guarantees equals numWords.
						if (ds < radius) ds=radius;
						else if (ds > (reverseSortedDictionary.Count-radius)) ds = reverseSortedDictionary.Count-radius;
						
						if (windowSize > reverseSortedDictionary.Count) windowSize = reverseSortedDictionary.Count - (ds-radius);
						sList.AddRange(reverseSortedDictionary.GetRange(ds-radius,windowSize));
					}
					

					for (int i = 0; i < sList.Count; i++)
					{
						if (optimization==OPTIMIZE_FOR_MEMORY)
						{
							// In memory mode sList is the main dictionary itself, so indexing
							// either gives the same word.
							dictWord = ((string)mainDictionary[i]);
						}
						else
						{
							dictWord = ((string)sList[i]);
						}
						// Matches are recased to follow a capitalised query before the banned-word
						// check. The check compares case-sensitively, so only the lower-case forms
						// in dontSuggest are blocked.
						if (IsSuggestion(dictWord, word, 0.7))
						{
							if (capsFirst)
							{
								dictWord = MakeCap(dictWord);
							}
							dontSuggestWord=false;
							for(int ii=0;ii<dontSuggest.Length;ii++)
							{
								if (dictWord.Equals(dontSuggest[ii]))
								{
									dontSuggestWord=true;
								}
							}
							// A word in both the alphabetical and reverse windows would otherwise
							// be added twice.
							if(!dontSuggestWord && !sugList.Contains(dictWord))
							{
								sugList.Add(dictWord);
							}
							else
							{
								dontSuggestWord=false;
							}
						}
					}
					// User-dictionary suggestions are scanned in full, with no window. Unlike the
					// main-dictionary loop, they are not checked for duplicates already in the
					// list.
					if (includeUserDictionaryInSuggestions)
					{
                        //parse user dictionary
                        for (int i = 0; i < userDicList.Count; i++)
                        {
                            dictWord = ((string)userDicList[i]);
                            if (IsSuggestion(dictWord, word, 0.8))
                            {
                                if (capsFirst)
                                {
                                    dictWord = MakeCap(dictWord);
                                }
                                dontSuggestWord = false;
                                for (int ii = 0; ii < dontSuggest.Length; ii++)
                                {
                                    if (dictWord.Equals(dontSuggest[ii]))
                                    {
                                        dontSuggestWord = true;
                                    }
                                }
                                if (!dontSuggestWord)
                                {
                                    sugList.Add(dictWord);
                                }
                                else
                                {
                                    dontSuggestWord = false;
                                }
                            }
                        }
					}
				}
				else
				{
                    // The phonetic method accepts only words whose Metaphone code exactly equals
                    // the query's code, and it ignores the radius.
                    string phoneticWord = PhoneticsProcessor.MetaPhone(word);
					// The memory mode recomputes each word's Metaphone code on every call. The
					// speed mode builds and keeps the phonetic list once.
					if (optimization==OPTIMIZE_FOR_MEMORY)
					{
						for (int i = 0; i < numWords; i++)
						{
							dictWord = ((string)mainDictionary[i]);
							if (PhoneticsProcessor.MetaPhone(dictWord).Equals(phoneticWord))
							{
								if (capsFirst)
								{
									dictWord = MakeCap(dictWord);
								}			
								dontSuggestWord=false;
								for(int ii=0;ii<dontSuggest.Length;ii++)
								{
									if (dictWord.Equals(dontSuggest[ii]))
									{
										dontSuggestWord=true;
									}
								}
								if(!dontSuggestWord)
								{
									sugList.Add(dictWord);
								}
								else
								{
									dontSuggestWord=false;
								}
							}
						}
					}
					else 
					{
						for (int i = 0; i < numWords; i++)
						{
							// The phonetic list is built lazily on first use. It holds one code
							// per index of mainDictionary, so both lists must stay in the same
							// order.
							if (mainDicListPhonetic==null)
							{
								GeneratePhoneticList();
							}

							string phoneticDictWord=(String)mainDicListPhonetic[i];
							if (phoneticDictWord.Equals(phoneticWord))
							{
								dictWord = ((string)mainDictionary[i]);
								if (capsFirst)
								{
									dictWord = MakeCap(dictWord);
								}
								dontSuggestWord=false;
								for(int ii=0;ii<dontSuggest.Length;ii++)
								{
									if (dictWord.Equals(dontSuggest[ii]))
									{
										dontSuggestWord=true;
									}
								}
								if(!dontSuggestWord)
								{
									sugList.Add(dictWord);
								}
								else
								{
									dontSuggestWord=false;
								}
							}
						}
					}
					if (includeUserDictionaryInSuggestions)
					{
						string phoneticDictWord;
                        //parse user dictionary
                        for (int i = 0; i < userDicList.Count; i++)
						{
							dictWord = ((string)userDicList[i]);
							phoneticDictWord=PhoneticsProcessor.MetaPhone(dictWord);
							if (phoneticDictWord.Equals(phoneticWord))
							{
								if (capsFirst)
								{
									dictWord = MakeCap(dictWord);
								}
								dontSuggestWord=false;
								for(int ii=0;ii<dontSuggest.Length;ii++)
								{
									if (dictWord.Equals(dontSuggest[ii]))
									{
										dontSuggestWord=true;
									}
								}
								if(!dontSuggestWord)
								{
									sugList.Add(dictWord);
								}
								else
								{
									dontSuggestWord=false;
								}
							}
						}
					}
				}
                if (SuggestSplitWords) 
                {
                    ArrayList reverseHolder = new ArrayList(3);
                    StringBuilder compoundWordReassembler = new StringBuilder("");
                    if (FindCompoundWords(word, reverseHolder) && !capsFirst)
                    {
                        for (int i = reverseHolder.Count - 1; i >= 0; i--)
                        {
                            compoundWordReassembler.Append((String)reverseHolder[i]).Append(" ");
                        }
                        if (compoundWordReassembler.Length > 1)
                        {
                            compoundWordReassembler.Remove(compoundWordReassembler.Length - 1, 1);
                            sugList.Add(compoundWordReassembler.ToString());
                        }
                    }
                    // Suggests inserting a space after punctuation that joins two known words. For
                    // example, "word,next" gives "word, next".
                    if (wordIterator.V2Parser && !capsFirst)
                    {
                        char[] toLookFor = new char[] { ',','.','!','@','#','$','%','^','&','+','|',';',':','\'','\"','?','~','`','’','”' };
                        for (int i = 0; i < toLookFor.Length; i++)
                        {
                            int location = word.IndexOf(toLookFor[i]);
                            if (location > -1 && LookUpMainDictionary(word.Substring(0, location)) && LookUpMainDictionary(word.Substring(location + 1)))
                            {
                                sugList.Add(word.Substring(0,location+1) + " " + word.Substring(location+1));
                            }
                        }
                    }
                }
                // Anagrams are only tried for words of 5 letters or fewer, because the permutation
                // count grows as n factorial: 5 letters give 120 lookups.
                if (word.Length <= 5)
                {
                    FindAnagrams(word, sugList);
                }
                // The comparer must be pointed at the current word before sorting, because its
                // Compare method scores against that word.
                compare.with(word);
                sugList.Sort(compare);
                return sugList;
            }
		}//find suggestions end

		/// <summary>
		/// A dictionary word counts as a suggestion only when its score reaches the tolerance.
		/// Main-dictionary words are tested against 0.7 and user-dictionary words against the
		/// stricter 0.8.
		/// </summary>
		private bool IsSuggestion(string dictionaryWord, string queryWord, double tolerance)
		{
			if (suggestionScore2(dictionaryWord, queryWord) < tolerance) return false;
			return true;
		}

		/// <summary>
		/// Scores the likeness of a dictionary word to the misspelt word, first discarding
		/// words whose length or characters differ too much.
		/// </summary>
		/// <param name="dictionaryWord">Word in the dictionary</param>
		/// <param name="queryWord">Misspelt word from text</param>
		/// <returns></returns>
		private double suggestionScore2(string dictionaryWord, string queryWord) 
		{
            // The query length is cached in fields and recomputed only when the query word
            // changes. The checker compares one query against many dictionary words in a row, so
            // this saves repeated work.
            if (loadedQryWrd == null || !loadedQryWrd.Equals(queryWord))
			{
				loadedQryWrd = queryWord;
				qryLenI=queryWord.Length;
				qryLen=qryLenI;
			}
			

			maxScore = dictionaryWord.Length;
            tail = maxScore; // reset to min possible distance between spelling mistake and word in dictionary
            
			// The length gap may be at most half the query length. For a 6-letter query, a
			// 10-letter word (gap 4 > 3) scores 0, while a 9-letter word (gap 3) goes on to the
			// character test.
			if (maxScore >= qryLenI)
			{
				if ((((double)maxScore) - qryLenI) > (qryLen * 0.5))
				{
					return 0; // don't bother comparing if the query is more than 50% different in length than the word being compared with
				}
			}
			else
			{
				if ((qryLenI - (double)maxScore) > (qryLen * 0.5))
				{
					return 0;
				}
			}

			// The tally counts query characters that occur anywhere in the dictionary word, so
			// repeated letters count once per occurrence in the query. An 8-letter query needs a
			// tally of at least 4.96, which means 5.
			tally=0;
			for (int i =0; i < qryLenI; i++)
			{
				if (dictionaryWord.IndexOf(queryWord[i]) > -1)
				{
					tally++;
				}
			}
			//words missing more than 38% of the query's characters are not considered
			if (tally < (qryLenI - (qryLenI*0.38) )) return 0; 
            return suggestionScore2b(dictionaryWord, queryWord);
        }

		/// <summary>
		/// Scores how closely a dictionary word matches the query. Each dictionary character is
		/// matched to the nearest unused equal character in the query. A match at distance d adds
		/// (L - d) / L, where L is the dictionary word length, and the total is divided by the
		/// query length.
		/// </summary>
		private double suggestionScore2b(string dictionaryWord, string queryWord) 
		{
			if (loadedQryWrd==null || !loadedQryWrd.Equals(queryWord))
			{
				loadedQryWrd=queryWord;
				qryLenI=queryWord.Length;
				qryLen=qryLenI;
			}
            
			maxScore = dictionaryWord.Length;
			tail = maxScore; // reset to min possible distance between spelling mistake and word in dictionary

			agreement = 0;
			// The taken array records which query positions are already used, so that one query
			// character cannot back two dictionary characters.
			taken = new int[maxScore];
			takenCount=0;
			for (int i =0; i < maxScore; i++) 
			{
				// Starting at the dictionary word length means any real match, whose distance is
				// always smaller, replaces it. If nothing matches, smallestDistance stays equal to
				// tail and nothing is added.
				smallestDistance = tail; // cut-off - max distance between misspelt word and word we're comparing it with
				for (int q=0; q < qryLenI; q++)
				{
					isTaken = false;
					if (dictionaryWord[i]==queryWord[q])
					{
						// Only the first takenCount entries are live. takenCount is capped at 15, so later
						// matches overwrite the last recorded slot.
						for (int z = 0; z < takenCount; z++) //if this character of the query has already been matched to another char, no good
						{ 
							if (taken[z]==q)
							{
								isTaken = true; 
							} 
						}
						if (!isTaken)
						{
							if (q>i)
							{
								distance = q-i;
							}
							else
							{
								distance=i-q;
							}
							if (distance < smallestDistance) 
							{
								smallestDistance=distance;
								chosenCharPos = q;
							}
						}
					}
				}
				// A character with no equal in the query contributes nothing, so extra letters in
				// the dictionary word lower the score only through the division by the query
				// length.
				if (smallestDistance != tail) // we found an existing character in the misspelt word for the character for the word we're comapring it with
				{
					taken[takenCount] = chosenCharPos;
					if (takenCount<15) takenCount++;
					agreement += (tail - smallestDistance)/((double)tail);
				}
			}
			// Dividing by the query length can give a score above 1 when the dictionary word is
			// longer and supplies more matches than the query has letters.
			return (agreement /queryWord.Length);
		}

	    /// <summary>
	    /// Orders suggestions so that the one most like the misspelt word comes first. It uses the
	    /// same score as suggestionScore2b, measured against the word set through with().
	    /// </summary>
	    private class SuggestionComparer : IComparer
	    {
            private string topWord;
		    RapidSpellChecker checker;
		    public SuggestionComparer(RapidSpellChecker checker)
		    {
			    this.checker = checker;
		    }

		    /// <summary>
            /// Implementation of IComparer interface
            /// Compares two strings in order to determine which one most closely resembles
            /// the misspelled word.
            /// </summary>
            /// <param name="a">First string to compare</param>
            /// <param name="b">Second string to compare</param>
            /// <returns>Comparison indicator</returns>
            public int Compare(object a, object b)
            {
                // The b-minus-a order sorts higher scores first. Scaling by 100 and truncating
                // means two scores less than 0.01 apart compare as equal, for example 0.785 and
                // 0.779.
                return (int)(100d*(checker.suggestionScore2b(topWord, (string) b) - checker.suggestionScore2b(topWord, (string) a)));
            }

            /// <summary>
            /// This must be called before every Sort, because Compare scores against whatever word
            /// was set last.
            /// </summary>
            public void with(string w) { topWord = w; }

            private int numberDifferentChars(string word1, string word2)
            {
                int a=word1.Length;
                int b=word2.Length;
                int d=0;
                bool exists;
                for (int i = 0; i < a; i++)
                {
                    exists=false;
                    for (int ii = 0; ii < b; ii++)
                    {
                        if (word1[i]==word2[ii]) 
                            exists=true;
                    }
                    if (!exists) d++;
                }
                return d;
             }
        }

	    /// <summary>
        /// Comparator class allows sorting by length of a string.
        /// </summary>
        private class SizeSorter : IComparer
        {
            #region IComparer Members

            public int Compare(object a, object b)
            {
                return ((string)a).Length - ((string)b).Length;
            }

            #endregion
        }

        /// <summary>
        /// Compares strings by their reversed forms, for example "cat" as "tac", using the
        /// invariant culture order. It is used to search the reverse-sorted list.
        /// </summary>
        private class ReverseSorter : RapidSpellChecker.InvariantComparer
        {
            /// <summary>
            /// Implementation of IComparer interface
            /// Compares two strings by their reversed forms, as used for the
            /// reverse sorted dictionary.
            /// </summary>
            /// <param name="a">First string to compare</param>
            /// <param name="b">Second string to compare</param>
            /// <returns>Comparison indicator</returns>
            public override int Compare(object a, object b)
            {
                return base.Compare(Reverse((string)a), Reverse((string)b));
            }
            /// <summary>
            /// Utility method to reverse a given string.
            /// </summary>
            /// <param name="s">String to reverse</param>
            /// <returns>Reversed string</returns>
            public static string Reverse(string s)
            {
                char[] chars = new char[s.Length];
                for (int i = s.Length; i > 0; --i)
                {
                    chars[s.Length - i] = s[i - 1];
                }
                return new string(chars);
            }
        }
    
        internal class DictReader
        {
            public bool autoCloseReader = false;

            /// <summary>
            /// Reads at most dimensions[1] lines, starting at byte offset dimensions[0] of the
            /// decoded file stream. Returns how many were read, which can be fewer if the stream
            /// ends.
            /// </summary>
            public int ReadWordListStream(ArrayList list, int type, DictFile df, string encoding) 
		    {			
			    Stream dfStream = df.GetDecodedFileStream();
			    int[] dimensions = df.GetStreamDimensions(type);
			    dfStream.Seek(dimensions[0], SeekOrigin.Begin);
			    // The reader is created without the encoding argument.
			    StreamReader sr = new StreamReader(dfStream);
			    string nextWord;
			    int i;
			    for (i = 0; i < dimensions[1] && (nextWord=sr.ReadLine())!=null; i++)
			    {
				    list.Add(nextWord);
			    }
			    if (autoCloseReader) sr.Close();
			    return i;
		    }
	    }

        /// <summary>
        /// Decodes the word lists stored as resources.
        /// </summary>
        internal class ResourceDecoder 
	    {
            private string decoderType = "";
            private Decoder uniDecoder;

            /// <summary>
            /// Decodes the supplied bytes and adds each line to the list.
            /// </summary>
            /// <returns>The number of words in the list</returns>
            public int DecodeWordList(ArrayList list, byte[] bytes) 
            {
                return DecodeWordList(list, bytes, "Unicode");
            }


            /// <summary>
            /// The decoder is only recreated when the encoding name changes. Any name other than
            /// "UTF8" or "Unicode" keeps the previous decoder.
            /// </summary>
            public int DecodeWordList(ArrayList list, byte[] bytes, string encoding) 
            {
                int wordCount = 0;
                // do nothing if the decoder has been initialized and
                // the decoder type has not been changed
                if (!decoderType.Equals(encoding)) {                
                    if (encoding.Equals("UTF8")) {
                        uniDecoder = System.Text.Encoding.UTF8.GetDecoder();
                    }
                    if (encoding.Equals("Unicode")) {
                        uniDecoder = System.Text.Encoding.Unicode.GetDecoder();
                    }
                    decoderType = encoding;
                }
                // The list is cleared first, so a shared list passed here loses its old entries.
                list.Clear();
                list.Capacity = 300000;

                int i;
                for (i = 0; i < bytes.Length; i++) 
			    {
                    // This transforms the caller's byte array in place, so the same array must not
                    // be decoded twice.
                    bytes[i] = (byte) ((bytes[i] - 50 ) % 256);
                }
                // For "Unicode" the character count is the byte count divided by 2.
                if (encoding.Equals("Unicode"))
                    wordCount = bytes.Length/2;
                if (encoding.Equals("UTF8"))
                    wordCount = System.Text.Encoding.UTF8.GetCharCount(bytes);
                char[] chars = new char[wordCount];
                uniDecoder.GetChars(bytes, 0, bytes.Length, chars, 0);
                string charString = new string(chars);
                int eol=-1;
                int start = 0;
                // Lines are split on '\n' only. The text after the last newline is always added,
                // even if it is empty, and that entry counts in the returned total.
                while ((eol = charString.IndexOf('\n', start)) > -1) 
                {
                    list.Add(charString.Substring(start, eol-start));
                    start = eol+1;
                }
                list.Add(charString.Substring(start)); //add last line too, since it doesn't have a \n after it

                return list.Count;
            }

            private byte decodeByte(int b) 
            {
                return (byte) ((b - 50 ) % 256);
            }
        }
	}
}
