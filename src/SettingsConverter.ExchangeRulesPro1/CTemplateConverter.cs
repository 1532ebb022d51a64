/*
 * Converts disclaimer templates into layout and template objects, with one Proceed overload per
 * input type. HTML inputs go through CParserHtml and then DisclaimerTemplateHtmlImagesHarvester,
 * which processes each content with its template file's directory and fills the target's Images.
 * RTF and markup-text inputs go through CRtfProcessor and are read back as RTF or as plain text.
 * In every overload the placeholder calculator is built over the target's own Placeholders, so
 * placeholders met during conversion land on the returned object. Layout overloads also copy
 * per-position visibility and insertion options from the options set.
 */
using Common;
using Common.Placeholders;
using ER.Shared.RulesProcessor.Parser;
using ER.Shared.Settings;
using ER.Shared.Settings.Actions;
using ER.Shared.Settings.Disclaimers;
using Legacy;
using System.IO;

namespace SettingsConverter.ExchangeRulesPro1
{
	public class CTemplateConverter
	{
		#region Methods

		#region Public methods

		/// <summary>
		/// Builds an HTML layout from four positioned templates. One parser, image container and
		/// placeholder converter serve all four positions, so placeholders from Top, Bottom, Left
		/// and Right all collect in target.Placeholders. Each parser.Result is read straight after
		/// its Proceed call, before the parser runs on the next position.
		/// </summary>
		public CompositionLayoutHtml Proceed(ER.Shared.Settings.CDisclaimerTemplatesHtml htmlTemplate, CDisclaimerOptionsSet options )
		{ 
			CompositionLayoutHtml target = new CompositionLayoutHtml();

			CContentImagesContainer imagesContainer = new CContentImagesContainer();
			CPlaceholderValueCalculatorTagConverter pvcConv = new CPlaceholderValueCalculatorTagConverter( target.Placeholders , EnumMailFormat.HTML );

			CParserHtml parser = new CParserHtml( null, imagesContainer, pvcConv );

			//	Top
			parser.Proceed( htmlTemplate.Top.TemplateText );
			// Top's options are copied one by one, and only DoNotInsertIfAlreadyExists and
			// RemoveExistingDisclaimer are carried over from the options set.
			target.Top.Content		= parser.Result;
			target.Top.Visible		= htmlTemplate.Top.Visible;

			target.Top.Options.DoNotInsertIfAlreadyExists	= options.Top.DoNotInsertIfAlreadyExists;
			target.Top.Options.RemoveExistingDisclaimer		= options.Top.RemoveExistingDisclaimer;


			//	Bottom
			parser.Proceed( htmlTemplate.Bottom.TemplateText ); 
			target.Bottom.Content	= parser.Result;
			target.Bottom.Visible	= htmlTemplate.Bottom.Visible;

			target.Bottom.Options.DoNotInsertIfAlreadyExists	= options.Bottom.DoNotInsertIfAlreadyExists;
			target.Bottom.Options.RemoveExistingDisclaimer		= options.Bottom.RemoveExistingDisclaimer;

			// True only for InsertAfterConversationMessage. Any other insert option leaves the
			// bottom disclaimer with AfterReplyMessage false.
			target.Bottom.AfterReplyMessage = options.Bottom.InsertOptions == CDisclaimerOptionsBottom.EnumInsertOption.InsertAfterConversationMessage;

			//	Left
			parser.Proceed( htmlTemplate.Left.TemplateText ); 
			target.Left.Content		= parser.Result;
			target.Left.Visible		= htmlTemplate.Left.Visible;

			target.Left.Options.DoNotInsertIfAlreadyExists	= options.Left.DoNotInsertIfAlreadyExists;
			target.Left.Options.RemoveExistingDisclaimer	= options.Left.RemoveExistingDisclaimer;


			//	Right
			parser.Proceed( htmlTemplate.Right.TemplateText ); 
			target.Right.Content	= parser.Result;
			target.Right.Visible	= htmlTemplate.Right.Visible;

			target.Right.Options.DoNotInsertIfAlreadyExists	= options.Right.DoNotInsertIfAlreadyExists;
			target.Right.Options.RemoveExistingDisclaimer	= options.Right.RemoveExistingDisclaimer;


			// Harvesting runs after all four positions are parsed. Each position's content is
			// passed with the directory of its own template file, and every position adds to the
			// one target.Images.
			DisclaimerTemplateHtmlImagesHarvester imgHarvester = new DisclaimerTemplateHtmlImagesHarvester( target.Images ); 

			target.Top.Content		= imgHarvester.Proceed( target.Top.Content		,Path.GetDirectoryName( htmlTemplate.Top.TemplateFilePath ) );
			target.Bottom.Content	= imgHarvester.Proceed( target.Bottom.Content	,Path.GetDirectoryName( htmlTemplate.Bottom.TemplateFilePath ) );
			target.Left.Content		= imgHarvester.Proceed( target.Left.Content		,Path.GetDirectoryName( htmlTemplate.Left.TemplateFilePath ) );
			target.Right.Content	= imgHarvester.Proceed( target.Right.Content		,Path.GetDirectoryName( htmlTemplate.Right.TemplateFilePath ) );

			return target;
		}



		/// <summary>
		/// Same steps as the overload above, for the Legacy template type: parse the four positions
		/// with one shared parser, copy visibility and options, then harvest images per position.
		/// </summary>
		public CompositionLayoutHtml Proceed( Legacy.CDisclaimerTemplatesHtml htmlTemplate, CDisclaimerOptionsSet options )
		{ 
			CompositionLayoutHtml target = new CompositionLayoutHtml();

			CContentImagesContainer imagesContainer = new CContentImagesContainer();
			CPlaceholderValueCalculatorTagConverter pvcConv = new CPlaceholderValueCalculatorTagConverter( target.Placeholders , EnumMailFormat.HTML );

			CParserHtml parser = new CParserHtml( null, imagesContainer, pvcConv );
			
			//	Top
			parser.Proceed( htmlTemplate.Top.TemplateText );
			target.Top.Content			= parser.Result;
			target.Top.Visible			= htmlTemplate.Top.Visible;

			target.Top.Options.DoNotInsertIfAlreadyExists	= options.Top.DoNotInsertIfAlreadyExists;
			target.Top.Options.RemoveExistingDisclaimer		= options.Top.RemoveExistingDisclaimer;


			//	Bottom
			parser.Proceed( htmlTemplate.Bottom.TemplateText );
			target.Bottom.Content			= parser.Result;
			target.Bottom.Visible		= htmlTemplate.Bottom.Visible;
			
			target.Bottom.Options.DoNotInsertIfAlreadyExists	= options.Bottom.DoNotInsertIfAlreadyExists;
			target.Bottom.Options.RemoveExistingDisclaimer		= options.Bottom.RemoveExistingDisclaimer;

			target.Bottom.AfterReplyMessage = options.Bottom.InsertOptions == CDisclaimerOptionsBottom.EnumInsertOption.InsertAfterConversationMessage;

			//	Left
			parser.Proceed( htmlTemplate.Left.TemplateText );
			target.Left.Content			= parser.Result;
			target.Left.Visible		= htmlTemplate.Left.Visible;
			
			target.Left.Options.DoNotInsertIfAlreadyExists		= options.Left.DoNotInsertIfAlreadyExists;
			target.Left.Options.RemoveExistingDisclaimer		= options.Left.RemoveExistingDisclaimer;


			//	Right
			parser.Proceed( htmlTemplate.Right.TemplateText );
			target.Right.Content		= parser.Result;
			target.Right.Visible		= htmlTemplate.Right.Visible;

			target.Right.Options.DoNotInsertIfAlreadyExists	= options.Right.DoNotInsertIfAlreadyExists;
			target.Right.Options.RemoveExistingDisclaimer	= options.Right.RemoveExistingDisclaimer;


			DisclaimerTemplateHtmlImagesHarvester imgHarvester = new DisclaimerTemplateHtmlImagesHarvester( target.Images ); 

			target.Top.Content		= imgHarvester.Proceed( target.Top.Content		,Path.GetDirectoryName( htmlTemplate.Top.TemplateFilePath ) );
			target.Bottom.Content	= imgHarvester.Proceed( target.Bottom.Content	,Path.GetDirectoryName( htmlTemplate.Bottom.TemplateFilePath ) );
			target.Left.Content		= imgHarvester.Proceed( target.Left.Content		,Path.GetDirectoryName( htmlTemplate.Left.TemplateFilePath ) );
			target.Right.Content	= imgHarvester.Proceed( target.Right.Content		,Path.GetDirectoryName( htmlTemplate.Right.TemplateFilePath ) );



			return target;
		}

		/// <summary>
		/// Builds a plain-text layout from the Top and Bottom markup templates only. The RTF markup
		/// is turned into text after placeholder replacement. An empty markup string skips PutRTF,
		/// so the content is whatever GetText returns on a processor given no input.
		/// </summary>
		public CompositionLayoutPureText Proceed(CDisclaimerTemplatesPureText pureTextTemplate, CDisclaimerOptionsSet options)
		{
			CompositionLayoutPureText target = new CompositionLayoutPureText();			
			CRtfProcessor rtfProc = new CRtfProcessor( new CPlaceholderValueCalculatorTagConverter(target.Placeholders, EnumMailFormat.PureText) );
	
			//	Top
			if( !string.IsNullOrEmpty( pureTextTemplate.Top.MarkupTemplateText ) )
			{
				rtfProc.PutRTF( pureTextTemplate.Top.MarkupTemplateText );
				rtfProc.ReplacePlaceHolders();
			}
			
			target.Top.Content						= rtfProc.GetText(); 
			target.Top.Visible						= pureTextTemplate.Top.Visible;
			
			target.Top.Options.DoNotInsertIfAlreadyExists	= options.Top.DoNotInsertIfAlreadyExists;
			target.Top.Options.RemoveExistingDisclaimer		= options.Top.RemoveExistingDisclaimer;

			//	Bottom
			rtfProc = new CRtfProcessor( rtfProc.Calculator );
			if( !string.IsNullOrEmpty( pureTextTemplate.Bottom.MarkupTemplateText ) )
			{
				rtfProc.PutRTF( pureTextTemplate.Bottom.MarkupTemplateText );
				rtfProc.ReplacePlaceHolders();
			}
			
			target.Bottom.Content							= rtfProc.GetText(); 
			target.Bottom.Visible							= pureTextTemplate.Bottom.Visible;
			target.Bottom.Options.DoNotInsertIfAlreadyExists	= options.Bottom.DoNotInsertIfAlreadyExists;
			target.Bottom.Options.RemoveExistingDisclaimer		= options.Bottom.RemoveExistingDisclaimer;

			target.Bottom.AfterReplyMessage = options.Bottom.InsertOptions == CDisclaimerOptionsBottom.EnumInsertOption.InsertAfterConversationMessage;




			return target;
		}

		/// <summary>
		/// RTF counterpart of the plain-text overload, with the same Top and Bottom steps. Here the
		/// result stays RTF through GetRTF, and placeholders are converted for EnumMailFormat.RTF.
		/// </summary>
		public CompositionLayoutRtf Proceed(CDisclaimerTemplatesRTF rtfTemplate, CDisclaimerOptionsSet options)
		{
			CompositionLayoutRtf target = new CompositionLayoutRtf();			
			CRtfProcessor rtfProc = new CRtfProcessor( new CPlaceholderValueCalculatorTagConverter(target.Placeholders, EnumMailFormat.RTF) );

			//	Top
			if( !string.IsNullOrEmpty( rtfTemplate.Top.TemplateText ) )
			{
				rtfProc.PutRTF( rtfTemplate.Top.TemplateText );
				rtfProc.ReplacePlaceHolders();
			}
			
			target.Top.Content			= rtfProc.GetRTF(); 
			target.Top.Visible			= rtfTemplate.Top.Visible;
			
			target.Top.Options.DoNotInsertIfAlreadyExists	= options.Top.DoNotInsertIfAlreadyExists;
			target.Top.Options.RemoveExistingDisclaimer		= options.Top.RemoveExistingDisclaimer;

			//	Bottom
			rtfProc = new CRtfProcessor( rtfProc.Calculator );
			if( !string.IsNullOrEmpty( rtfTemplate.Bottom.TemplateText ) )
			{
				rtfProc.PutRTF( rtfTemplate.Bottom.TemplateText );
				rtfProc.ReplacePlaceHolders();
			}
			
			target.Bottom.Content			= rtfProc.GetRTF(); 
			target.Bottom.Visible			= rtfTemplate.Bottom.Visible;
			target.Bottom.Options.DoNotInsertIfAlreadyExists	= options.Bottom.DoNotInsertIfAlreadyExists;
			target.Bottom.Options.RemoveExistingDisclaimer		= options.Bottom.RemoveExistingDisclaimer;

			target.Bottom.AfterReplyMessage = options.Bottom.InsertOptions == CDisclaimerOptionsBottom.EnumInsertOption.InsertAfterConversationMessage;

			return target;

		}
		#endregion

		#region TemplateConverter

		/// <summary>
		/// Converts a single RTF template. Empty or null text returns the target with Content never
		/// assigned and no placeholders collected.
		/// </summary>
		public TemplateText Proceed(CDisclaimerTemplateDescRtf rtfTemplate)
		{ 
			TemplateText target = new TemplateText();
			CRtfProcessor rtfProc = new CRtfProcessor( new CPlaceholderValueCalculatorTagConverter(target.Placeholders, EnumMailFormat.RTF) );

			if( string.IsNullOrEmpty( rtfTemplate.TemplateText ) )
				return target;

			rtfProc.PutRTF( rtfTemplate.TemplateText );

			// Replacement runs on the loaded markup before it is read back, so Content holds the
			// converted placeholders.
			rtfProc.ReplacePlaceHolders();

			target.Content = rtfProc.GetRTF();
			return target;
		}



		/// <summary>
		/// Delegates to the string overload, so a text template's markup is treated as RTF and
		/// returned as plain text.
		/// </summary>
		public TemplateText Proceed(CDisclaimerTemplateDescText pureTextTemplate)
		{
			return Proceed( pureTextTemplate.MarkupTemplateText );
		}



		/// <summary>
		/// Parses one HTML template. Images are harvested only when a template file path is given,
		/// because the harvester is handed that file's directory. Without a path, Content is the
		/// parser result as is and target.Images is left as constructed.
		/// </summary>
		public TemplateTextHtml Proceed(CDisclaimerTemplateDescHtml htmlTemplate)
		{
			TemplateTextHtml target = new TemplateTextHtml();

			CContentImagesContainer imagesContainer = new CContentImagesContainer();
			CPlaceholderValueCalculatorTagConverter pvcConv = new CPlaceholderValueCalculatorTagConverter( target.Placeholders , EnumMailFormat.HTML );

			CParserHtml parser = new CParserHtml( null, imagesContainer, pvcConv );
			parser.Proceed( htmlTemplate.TemplateText );
			target.Content	= parser.Result;

			if(string.IsNullOrEmpty( htmlTemplate.TemplateFilePath ) )
				return target;

			DisclaimerTemplateHtmlImagesHarvester imgHarvester = new DisclaimerTemplateHtmlImagesHarvester( target.Images ); 
			target.Content = imgHarvester.Proceed( target.Content , Path.GetDirectoryName( htmlTemplate.TemplateFilePath ) );

			return target;
		}



	

		/// <summary>
		/// Treats the string as RTF markup and returns its plain text with placeholders converted
		/// for EnumMailFormat.PureText. Null or empty input returns the target untouched.
		/// </summary>
		public TemplateText Proceed(string strRtfMarkup)
		{
			TemplateText target = new TemplateText();
			CRtfProcessor rtfProc = new CRtfProcessor( new CPlaceholderValueCalculatorTagConverter(target.Placeholders, EnumMailFormat.PureText) );

			if( string.IsNullOrEmpty( strRtfMarkup ) )
				return target;

			rtfProc.PutRTF( strRtfMarkup );
						
			rtfProc.ReplacePlaceHolders();
						
			target.Content = rtfProc.GetText();
			
			return target;
		}


		#endregion 
		#endregion
	}
}
