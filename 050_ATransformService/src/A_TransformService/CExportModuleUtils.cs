namespace A_TransformService {
public partial class CExportModuleUtils
{
	#region Public methods

	/// <summary>
	/// Helper function to translate a string.
	///
	/// The string needs to have format ##translate##sourceString. If the
	/// string doesn't have format ##translate##sourceString or the source
	/// string is null, the function will return the incoming string.
	///
	/// #param[in]
	///		IStringTranslator pointer
	///
	/// #param[in]
	///		String which needs to be format ##translate##sourceString.
	///
	/// #return
	///		Return a translated string in ui locale.
	/// </summary>
	public static string TranslateString(Braveren.AppFramework.IStringTranslator translator, string str)
	{
		// Null and empty inputs are returned unchanged, so a null input stays null.
		if (string.IsNullOrEmpty(str))
		{
			return str;
		}

		// The tag may sit anywhere in the string, and Replace strips every occurrence of it. For
		// example "##translate##Save" gives "Save", and "a##translate##b" gives "ab".
		string kPattern = "##translate##";
		string kTranslationContext = "__AUTO__";

		//	does the string contain the translate-tag string
		if (str.IndexOf(kPattern) == -1)
		{
			return str;
		}

		// get pure string
		string sourceString = str.Replace( kPattern, string.Empty);

		//	check if translator is valid.
		if (translator != null)
		{
			// translate the string.
			return translator.Translate(sourceString, kTranslationContext);
		}

		// With no translator the untagged source text comes back, not the original tagged input.
		return sourceString;
	}

	/// <summary>
	/// Helper function to translate a control description value from a operator property
	///
	/// The function translates the control value from the operator property
	///
	/// #param[in]
	///		IOperatorEditorDescription pointer
	///
	/// #param[in]
	///		IOperatorProperty pointer
	///
	/// #param[in]
	///		Id of the control we want the translated value for
	///
	/// #return
	///		Returns the translated value as a string.
	/// </summary>
	private static string TranslateControlDescriptionValue(Braveren.TaltaNia.IOperatorEditorDescription editorDescription, Braveren.TaltaNia.IOperatorProperty operatorProperty, int id)
	{
		// Returns empty when the parameter or a control listing its id is missing. Both arguments
		// must be non-null, because they are dereferenced without checks.
		string sResult = string.Empty;

		Braveren.TaltaNia.IParameter parameter = operatorProperty.GetParameter(id);
		if (parameter != null)
		{
			// Only the value at time zero is read, so an animated parameter shows its starting
			// value.
			Braveren.TaltaNia.ParameterValue val = parameter.InterpolatedValue(Braveren.TaltaNia.MTime.Zero);

			Braveren.TaltaNia.IOperatorEditorControlDescription ctlDesc = FindControlDescription(editorDescription.Elements,  id);
			if (ctlDesc != null)
			{
				sResult = ctlDesc.TranslateValue(val);
			}
		}
		return sResult;
	}

	/// <summary>
	/// Helper function to 'browse' the operator editor
	///
	/// Searches for a control description with a specified parameter id
	///
	/// #param[in]
	///		List of IOperatorEditorElement
	///
	///	#param[in]
	///		Parameter id
	///
	/// #return
	///		A valid IOperatorEditorControlDescription pointer. NULL if the specified
	///		parameter couldn't be found.
	/// </summary>
	private static Braveren.TaltaNia.IOperatorEditorControlDescription FindControlDescription( System.Collections.Generic.IList<Braveren.TaltaNia.IOperatorEditorElement> elements, int id)
	{
		  // Depth-first search in element order, so the first match wins and a group is searched
		  // before its later siblings. An element that casts to a group is never tested as a
		  // control.
		  Braveren.TaltaNia.IOperatorEditorControlDescription result = null;
		  if (elements!=null)
		  {
				// go through all IOperatorEditorElements
				foreach (Braveren.TaltaNia.IOperatorEditorElement elem in elements)
				{
					 // is the elements a Editor Group
					 Braveren.TaltaNia.IOperatorEditorGroupDescription grpItem = elem as Braveren.TaltaNia.IOperatorEditorGroupDescription;
					 // is the element a Editor Control
					 Braveren.TaltaNia.IOperatorEditorControlDescription ctlItem = elem as Braveren.TaltaNia.IOperatorEditorControlDescription;

					 // check if the Group is not empty
					 if (grpItem != null)
					 {
						  // browse the IOperatorEditorElements of the group
						  result = FindControlDescription(grpItem.Elements, id);

						  // if we have found the right editor control description, stop browsing
						  if (result != null)
								break;
					 }
					 else if (ctlItem != null)
					 {
						  // browse the parameters assigned to the editor control
						  using (System.Collections.Generic.IEnumerator<int> paramIds = ctlItem.ParameterIDs.GetEnumerator())
						  {
								while (paramIds.MoveNext())
								{
									 if (paramIds.Current == id)
									 {
										  // found the editor control description, stop browsing
										  result = ctlItem;
										  // This break leaves only the id loop. The check after
										  // the using block is what stops the outer loop.
										  break;
									 }
								}
						  }

						  // found the editor control description, stop browsing
						  if (result != null)
								break;
					  }
				}
		  }
		  return result;
	}



	/// <summary>
	/// Method to get video details of an operator. Used in preset details.
	///
	/// #param[in]
	///		IOperatorEditorDescription pointer
	///
	/// #param[in]
	///		IOperatorProperty pointer
	///
	/// #return
	///		Angled string with visible export settings.
	/// </summary>

	public static string GetParameterSetVideoDescription(Braveren.TaltaNia.IOperatorEditorDescription editorDescription, Braveren.TaltaNia.IOperatorProperty operatorProperty)
	{

		// The translator is fetched before the arguments are checked, so a missing translator
		// throws even when the arguments are valid.
		Braveren.AppFramework.IStringTranslator translator = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.IStringTranslator>();

		if (translator == null)
		{
			throw new System.InvalidOperationException("Translator is null");
		}
		if (editorDescription == null)
		{
			throw new System.InvalidOperationException("Editor description is null");
		}
		if (operatorProperty == null)
		{
			throw new System.InvalidOperationException("Operator property is null");
		}

		// The result is always wrapped in <Video></Video>, even when disabled or when no tag
		// qualifies. It is never an empty string.
		System.Text.StringBuilder mainTags = new System.Text.StringBuilder();
		System.Text.StringBuilder tagsBuilder = new System.Text.StringBuilder();
		mainTags.Append("<Video>");

		// If Video Export is disabled don't return anything
		Braveren.TaltaNia.IParameter operatorPropertyCodecParam = operatorProperty.GetParameter(90);
		if (operatorPropertyCodecParam != null)
		{
			// The cast assumes an int-typed value. A different type throws here, outside the try
			// block below. The audio method reads this same parameter 90 and stops on 1 instead.
			if (((Braveren.TaltaNia.TypedParameterValue< int>)operatorPropertyCodecParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value == 2)
			{
				mainTags.Append("</Video>");
				return mainTags.ToString();
			}
		}

		// This is the display text of control 5. The Quality tag below depends on it matching
		// "CineForm" exactly.
		string Codec = TranslateControlDescriptionValue(editorDescription, operatorProperty, 5);
		string videoStandard = TranslateControlDescriptionValue(editorDescription, operatorProperty, 33);


		//	ImageWidth
		int nWidth = 0;
		Braveren.TaltaNia.IParameter operatorPropertyWidthParam = operatorProperty.GetParameter(0);
		if (operatorPropertyWidthParam != null)
		{
			nWidth = ((Braveren.TaltaNia.TypedParameterValue<int>)operatorPropertyWidthParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
		}


		//	ImageHeight
		int nHeight = 0;
		Braveren.TaltaNia.IParameter operatorPropertyHeightParam = operatorProperty.GetParameter(1);
		if (operatorPropertyHeightParam != null)
		{
			nHeight = ((Braveren.TaltaNia.TypedParameterValue<int>)operatorPropertyHeightParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
		}


		//  FPS
		double fFramerate = 0;
		Braveren.TaltaNia.IParameter operatorPropertyFPSParam = operatorProperty.GetParameter(30);
		if (operatorPropertyFPSParam != null)
		{
			fFramerate = ((Braveren.TaltaNia.TypedParameterValue<double>)operatorPropertyFPSParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;

			string Codec1 = TranslateControlDescriptionValue(editorDescription, operatorProperty, 5);
			// Rates of exactly 30 and 60 become 29.97 and 59.94 unless the codec text is "VC1".
			fFramerate = GetCorrectFPS(fFramerate, Codec1);
		}

		//  VideoBitrate
		int nBitrate = 0;
		// Parameter 61 is read only when 60 is missing or yields 0. Any exception, including a bad
		// cast, is swallowed and leaves nBitrate at the last value assigned, which is 0 if the
		// first read failed.
		try
		{
			Braveren.TaltaNia.IParameter operatorPropertyCurentBitrateParameter = operatorProperty.GetParameter(60);
			if (operatorPropertyCurentBitrateParameter != null)
			{
				nBitrate = ((Braveren.TaltaNia.TypedParameterValue<int>)operatorPropertyCurentBitrateParameter.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
			}
			if(nBitrate==0)
			{
				operatorPropertyCurentBitrateParameter = operatorProperty.GetParameter(61);
				if (operatorPropertyCurentBitrateParameter != null)
				{
					nBitrate = ((Braveren.TaltaNia.TypedParameterValue<int>)operatorPropertyCurentBitrateParameter.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
				}
			}
		}
		catch (System.Exception)
		{

		}

		string QualityType = TranslateControlDescriptionValue(editorDescription, operatorProperty, 801);


		//	codec
		if ( !string.IsNullOrEmpty(Codec) )
		{
			tagsBuilder.Append(string.Format("<Codec key=\"{0}\" value=\"{1}\"/>", translator.Translate("Export_FormatDetails_Codec"), Codec));
		}

		//	Standard
		if ( !string.IsNullOrEmpty(videoStandard) )
		{
			tagsBuilder.Append(string.Format("<Standard key=\"{0}\" value=\"{1}\"/>", translator.Translate("Export_FormatDetails_Standard"), videoStandard));
		}

		//	Width x Height
		if (nWidth > 0 && nHeight > 0)
		{
			tagsBuilder.Append(string.Format("<Size key=\"{0}\" value=\"{1} x {2}\"/>",
										 translator.Translate("Export_FormatDetails_WidthHeight"),
										 nWidth,
										 nHeight));
		}

		//	Bitrate
		if (nBitrate > 0)
		{
			// Example: 2800000 gives 2800.05, rounded to 2800.1 and truncated to 2800. 2800990
			// gives 2801.04, rounded to 2801.0, shown as 2801. Rates of a few hundred bits per
			// second truncate to 0 and the tag is dropped.
			int nCurentBitrate = (int) System.Math.Round(nBitrate / 1000.0 + 0.05, 1); //+0.05 to take care of imprecissions using double.. 2800+0.05= 2800.05
			if (nCurentBitrate > 0)
			{
				tagsBuilder.Append(string.Format("<Bitrate key=\"{0}\" value=\"{1} {2}\"/>",
											 translator.Translate("Export_FormatDetails_Bitrate"),
											 nCurentBitrate,
											 translator.Translate("Info_KBit")));
			}
		}

		//	Quality
		if (Codec == "CineForm")
		{
			// The tag is added even when QualityType is empty.
			tagsBuilder.Append(string.Format("<Quality key=\"{0}\" value=\"{1}\"/>",
										 translator.Translate("Export_FormatDetails_Quality"),
										 QualityType));
		}

		//	Frame Rate
		if (fFramerate > 0 && IsFPSValid(editorDescription,operatorProperty))
		{
			// The "00.00" format pads to two integer digits, so 8 shows as "08.00" and 29.97 as
			// "29.97". The decimal separator follows the current culture.
			tagsBuilder.Append(string.Format("<Framerate key=\"{0}\" value=\"{1:00.00} {2}\"/>",
										 translator.Translate("Export_FormatDetails_FrameRate"),
										 fFramerate,
										 translator.Translate("Info_FramesSec")));
		}

		// Tags always appear in the order codec, standard, size, bitrate, quality, frame rate.
		mainTags.Append(tagsBuilder);
		mainTags.Append("</Video>");
		return mainTags.ToString();
	}

	/// <summary>
	/// Method to get export details of an operator. Used in jobs general details.
	/// NOTE: On preset level different details are used, check: 
	///       GetParameterSetVideoDescription( IOperatorEditorDescription, IOperatorProperty ) and
	///       GetParameterSetAudioDescription( IOperatorEditorDescription, IOperatorProperty )
	///       
	/// #param[in]
	///		IOperatorEditorDescription pointer
	///
	/// #param[in]
	///		IOperatorProperty pointer
	///
	/// #return
	///		Returns a formatted string based on the passed index.
	/// </summary>
	public static string GetParameterMediaDetails
	(
		 Braveren.TaltaNia.IOperatorEditorDescription editorDescription,
		 Braveren.TaltaNia.IOperatorProperty		  operatorProperty,
		 int											  index
	)
	{
		if (editorDescription == null)
		{
			throw new System.InvalidOperationException("Editor description is null");
		}
		if (operatorProperty == null)
		{
			throw new System.InvalidOperationException("Operator property is null");
		}

		System.Text.StringBuilder tagsBuilder = new System.Text.StringBuilder();

		// Each case yields a bare value without tags. An index outside 0 to 6, or a missing or
		// non-positive value, yields an empty string.
		switch (index)
		{
			 //0 format - returns videocodec
			 case 0:
				  string videoCodec = TranslateControlDescriptionValue(editorDescription, operatorProperty, 5);  //ExportMovie_VideoCodec
				  if (!string.IsNullOrEmpty(videoCodec))
				  {
						tagsBuilder.Append(videoCodec);
				  }
				  else
				  {
						tagsBuilder.Append("");
				  }
				  break;

			 //1 format - returns videoFormat
			 case 1:
				  // Parameter id 50 is also what the audio description reads as its codec.
				  string videoFormat = TranslateControlDescriptionValue(editorDescription, operatorProperty, 50);
				  if (!string.IsNullOrEmpty(videoFormat))
				  {
						tagsBuilder.Append(videoFormat);
				  }
				  else
				  {
						tagsBuilder.Append("");
				  }
				  break;

			 //2 dimension - returns width
			 case 2:
				  //ImageWidth
				  Braveren.TaltaNia.IParameter operatorPropertyWidthParam = operatorProperty.GetParameter(0);
				  if (operatorPropertyWidthParam != null)
				  {
						int nWidthf = ((Braveren.TaltaNia.TypedParameterValue<int>)operatorPropertyWidthParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
						if (nWidthf > 0)
						{
							 tagsBuilder.Append(nWidthf.ToString());
						}
						else
						{
							 tagsBuilder.Append("");
						}
				  }
				  else
				  {
						tagsBuilder.Append("");
				  }
				  break;

			 //3 dimension - returns height
			 case 3:
				  //ImageHeight
				  Braveren.TaltaNia.IParameter operatorPropertyHeightParam = operatorProperty.GetParameter(1);
				  if (operatorPropertyHeightParam != null)
				  {
						int nHeight = ((Braveren.TaltaNia.TypedParameterValue<int>)operatorPropertyHeightParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
						if (nHeight > 0)
						{
							 tagsBuilder.Append(nHeight.ToString());
						}
						else
						{
							 tagsBuilder.Append("");
						}
				  }
				  else
				  {
						tagsBuilder.Append("");
				  }
				  break;

			 //4 bitrate - returns bitrate
			 case 4:
				  //VideoBitrate
				  int nBitrate = 0;
				  // As in the video description, only the bitrate reads are guarded, and 61 is the
				  // fallback when 60 gives 0.
				  try
				  {
						Braveren.TaltaNia.IParameter operatorPropertyCurentBitrateParameter = operatorProperty.GetParameter(60);

						if (operatorPropertyCurentBitrateParameter != null)
						{
							 nBitrate = ((Braveren.TaltaNia.TypedParameterValue<int>)operatorPropertyCurentBitrateParameter.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
						}
						if (nBitrate == 0)
						{
							 operatorPropertyCurentBitrateParameter = operatorProperty.GetParameter(61);

							 if (operatorPropertyCurentBitrateParameter != null)
							 {
								  nBitrate = ((Braveren.TaltaNia.TypedParameterValue<int>)operatorPropertyCurentBitrateParameter.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
							 }
						}
				  }
				  catch (System.Exception)
				  {

				  }

				  //Convert bitrate in kb/s
				  if (nBitrate > 0)
				  {
						// Same arithmetic as the video tag. A positive rate that truncates to 0
						// leaves the result empty.
						int nCurentBitrate = (int) System.Math.Round(nBitrate / 1000.0 + 0.05, 1); //+0.05 to take care of imprecissions using double.. 2800+0.05= 2800.05
						if (nCurentBitrate > 0)
						{
							 tagsBuilder.Append(nCurentBitrate.ToString());
						}
				  }
				  else
				  {
						tagsBuilder.Append("");
				  }
				  break;

			 //5 framerate - returns framerate
			 case 5:
				  //FrameRate
				  Braveren.TaltaNia.IParameter operatorPropertyFPSParam = operatorProperty.GetParameter(30);
				  if (operatorPropertyFPSParam != null)
				  {
						double fFramerate = ((Braveren.TaltaNia.TypedParameterValue<double>)operatorPropertyFPSParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
						if (fFramerate > 0)
						{
							 string Codec = TranslateControlDescriptionValue(editorDescription, operatorProperty, 5);
							 fFramerate = GetCorrectFPS(fFramerate, Codec);
							 // Plain ToString gives full precision in the current culture, for
							 // example "29.97" or "59.94", unlike the padded format of the video
							 // tag.
							 tagsBuilder.Append(fFramerate.ToString());
						}
						else
						{
							 tagsBuilder.Append("");
						}
				  }

				  break;
			 
			 //6 Exported title
			 case 6:
				  string strName = TranslateControlDescriptionValue(editorDescription, operatorProperty, 10);  //ExportMovie_Name
				  if(!string.IsNullOrEmpty(strName))
				  {
						tagsBuilder.Append(strName);
				  }
				  else
				  {
						tagsBuilder.Append("");
				  }
				  break;


		}

		return tagsBuilder.ToString();
	}

	/// <summary>
	/// Method to get audio details of an operator. Used for job details.
	/// </summary>

	public static string GetParameterSetAudioDescription(Braveren.TaltaNia.IOperatorEditorDescription editorDescription, Braveren.TaltaNia.IOperatorProperty operatorProperty)
	{
		// Same guards as the video description, so a missing translator throws before the
		// arguments are checked.
		Braveren.AppFramework.IStringTranslator translator = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.IStringTranslator>();
		if (translator == null)
		{
			throw new System.InvalidOperationException("Translator is null");
		}
		if (editorDescription == null)
		{
			throw new System.InvalidOperationException("Editor description is null");
		}
		if (operatorProperty == null)
		{
			throw new System.InvalidOperationException("Operator property is null");
		}

		System.Text.StringBuilder mainTags = new System.Text.StringBuilder();
		System.Text.StringBuilder tagsBuilder = new System.Text.StringBuilder();
		mainTags.Append("<Audio>");

		// If Audio Export is disabled don't return anything
		Braveren.TaltaNia.IParameter operatorPropertyCodecParam = operatorProperty.GetParameter(90);
		if (operatorPropertyCodecParam != null)
		{
			// A value of 1 on parameter 90 disables audio. The result is then just
			// "<Audio></Audio>", never an empty string.
			if (((Braveren.TaltaNia.TypedParameterValue<int>)operatorPropertyCodecParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value == 1)
			{
				mainTags.Append("</Audio>");
				return mainTags.ToString();
			}
		}


		//audio Codec
		string audioCodec = TranslateControlDescriptionValue(editorDescription, operatorProperty, 50);
		//audio SampleSize
		string audioSampleSize = TranslateControlDescriptionValue(editorDescription, operatorProperty, 43);
		//audio Channels
		string audioChannels = TranslateControlDescriptionValue(editorDescription, operatorProperty, 42);
		//audio SampleRate
		string audioSampleRate = TranslateControlDescriptionValue(editorDescription, operatorProperty, 41);


		//Codec
		if ( !string.IsNullOrEmpty(audioCodec) )
		{
			tagsBuilder.Append(string.Format("<Codec key=\"{0}\" value=\"{1}\"/>", translator.Translate("Export_FormatDetails_Codec"), audioCodec));
		}

		//SampleSize
		if ( !string.IsNullOrEmpty(audioSampleSize) )
		{
			tagsBuilder.Append(string.Format("<SampleSize key=\"{0}\" value=\"{1}\"/>", translator.Translate("Export_FormatDetails_AudioSampleSize"), audioSampleSize));
		}

		//Channels
		if ( !string.IsNullOrEmpty(audioChannels) )
		{
			tagsBuilder.Append(string.Format("<Channels key=\"{0}\" value=\"{1}\"/>", translator.Translate("Export_FormatDetails_Channels"), audioChannels));
		}

		//SampleRate
		if ( !string.IsNullOrEmpty(audioSampleRate) )
		{
			tagsBuilder.Append(string.Format("<SampleRate key=\"{0}\" value=\"{1}\"/>", translator.Translate("Export_FormatDetails_SampleRate"), audioSampleRate));
		}


		mainTags.Append(tagsBuilder);
		mainTags.Append("</Audio>");
		return mainTags.ToString();
	}


	/// <summary>
	/// Defaults to true. Missing parameters, zero or negative channels, and audio types other than
	/// 0, 2 and 6 all count as available. A null operatorProperty throws on first use.
	/// </summary>
	public static bool IsPresetCodecAvailable( Braveren.TaltaNia.IOperatorProperty operatorProperty )
	{
		bool result = true;

		//	Get the current number of channels
		Braveren.TaltaNia.IParameter curChannelsParam = operatorProperty.GetParameter(1040);	//	Channels
		if (curChannelsParam != null)
		{
			int curChannels = ((Braveren.TaltaNia.TypedParameterValue<int>)curChannelsParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
			if (curChannels > 0)
			{
				//	Get the desired audio type.
				Braveren.TaltaNia.IParameter curAudioTypeParam = operatorProperty.GetParameter(1045);	//	fAudioIndex
				if (curAudioTypeParam != null)
				{
					int curAudioType = ((Braveren.TaltaNia.TypedParameterValue<int>)curAudioTypeParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value;
					if (curAudioType == 0)	//	PCM
					{
						//	Available only if neither Dolby variant is supported.
						result = !IsDolbySupport(2) && !IsDolbySupport(6);
					}
					else if (curAudioType == 2)	// Dolby E
					{
						//	2 channels needs the 2 channels Dolby variant, otherwise only the 2 channels variant may be supported
						if (curChannels == 2)
						{
							result = IsDolbySupport(2);
						}
						else
						{
							// For example, 6-channel Dolby E is available only when variant 2 is
							// supported and variant 6 is not.
							result = !IsDolbySupport(6) && IsDolbySupport(2);
						}
					}
					else if (curAudioType == 6)	// Dolby Digital 5.1
					{
						result = IsDolbySupport(6);
					}
				}
			}
		}
		return result;
	}

	//returns the sequence media object
	public static Braveren.TaltaNia.ISource GetSource(Braveren.TaltaNia.IDocument document)
	{
		Braveren.TaltaNia.ISource result = null;
		// A DVD project yields the sequence of its first bucket only. A project with no buckets,
		// or any other root type, yields null.
		Braveren.TaltaNia.IObjectSnapshot rootObject = document.GetObject(document.RootObjectId);
		if (rootObject != null)
		{
			if (rootObject.Is<Braveren.TaltaNia.IDVDProject>())
			{
				Braveren.TaltaNia.IDVDProject dvdProject = rootObject.As<Braveren.TaltaNia.IDVDProject>();
				if (dvdProject.BucketCount > 0)
				{
					// The returned sequence is used without a null check.
					result = dvdProject.GetBucket(0).GetSequence().As<Braveren.TaltaNia.ISource>();
				}
			}
			else if (rootObject.Is<Braveren.TaltaNia.ISource>())
			{
				result = rootObject.As<Braveren.TaltaNia.ISource>();
			}
		}
		return result;
	}

	public static double GetCorrectFPS( double fps, string VideoCodecType )
	{
		// Exact double equality, so 29.99 or 30.0001 pass through unchanged. A null codec text
		// counts as non-VC1.
		if ("VC1" != VideoCodecType)
		{
			if (fps == 30)
				fps = 29.97;
			else if (fps == 60)
				fps = 59.94;
		}
		return fps;
	}
	#endregion

	#region Private methods

		public static bool IsFPSValid(Braveren.TaltaNia.IOperatorEditorDescription editorDescription, Braveren.TaltaNia.IOperatorProperty operatorProperty)
		{
				// Valid by default. When parameter 1005 is nonzero, the rate is valid only if the
				// display text of control 1000 is exactly "GIF".
				bool IsFrameRateADropRate = true;
				Braveren.TaltaNia.IParameter operatorPropertyAudioEncodeParam = operatorProperty.GetParameter(1005);						//EXPORTPMXAUDIO
				if (operatorPropertyAudioEncodeParam != null)
				{
						bool bAudioEncode = ((Braveren.TaltaNia.TypedParameterValue<int>)operatorPropertyAudioEncodeParam.InterpolatedValue(Braveren.TaltaNia.MTime.Zero)).Value != 0;
						if (bAudioEncode)
						{
								IsFrameRateADropRate = TranslateControlDescriptionValue(editorDescription, operatorProperty, 1000) =="GIF";
						}
				}

				return IsFrameRateADropRate;
		}

		/// <summary>
		/// Whether the Dolby encoder for the channel count (2, or 6 for 5.1) is unlocked; the
		/// feature licence decides.
		/// </summary>
		private static bool IsDolbySupport(int channels)
		{
				Braveren.Pixie.CPixie pixie = new Braveren.Pixie.CPixie();
				if (channels == 2)
						return pixie.IsFeatureDolby2(false);
				if (channels == 6)
						return pixie.IsFeatureDolby51(false);
				return false;
		}
	#endregion

}
}
