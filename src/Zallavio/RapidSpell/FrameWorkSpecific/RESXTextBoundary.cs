using System;



namespace Zallavio.RapidSpell.FrameWorkSpecific
{
	/// <summary>
	/// Text boundary for RESX files. It can limit word breaking to the contents of data elements.
	/// </summary>
	internal class RESXTextBoundary: AdvancedTextBoundary2
	{
		private bool ignoreAllButData=false;

		public bool IgnoreAllButData
		{
			get{
				return ignoreAllButData;}
			set{
				ignoreAllButData = value;}
		}

		
		/// <summary>
		/// With IgnoreAllButData set, an offset outside data elements jumps ahead to the next
		/// "&lt;data" tag, so text outside data elements is skipped. Past the last data element it
		/// returns the text length, which ends the walk.
		/// </summary>
		public override int Following(int offset) {
			if(ignoreAllButData){
				//look to see if there are any more data tags
				int nextDataTag = theText.IndexOf("<data", offset);
				if(isInsideDataTags(offset)) return base.Following(offset); //continue with this one
				if(nextDataTag >= 0)	return base.Following(nextDataTag); //set to next upcoming data tag
				return theText.Length; //no results to find
			}
			return base.Following(offset);
		}

		private bool isInsideDataTags(int offset) {
			// The search for a close tag runs back only over the span between the last open tag
			// and the offset. If no "</data" lies in that span, the offset is still inside that
			// element.
			int lastDataOpenTag = theText.LastIndexOf("<data", offset);
			if(lastDataOpenTag==-1)	return false; //no open data tags behind us at all
			int lastDataCloseTag = theText.LastIndexOf("</data", offset,offset-lastDataOpenTag);
			return lastDataCloseTag==-1;//if there's no closetag between the open tag and the offset, we're inside the open
		}

		private bool isBeforeDataTags(int offset){
			int nextDataTag = theText.IndexOf("<data", offset);
			return nextDataTag>-1; //if there is one, it's before this tag
			
		}
		private bool isAfterDataTags(int offset){
			int lastDataCloseTag = theText.LastIndexOf("</data", offset);
			return lastDataCloseTag>-1; //if theres a close tag, we're after it	
		}

		public override int Preceding(int offset) {
			return base.Preceding (offset);
		}
	}
}
