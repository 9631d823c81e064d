/// <summary>
/// Downloads a support page, a version listing and a list of conversion terms over one shared
/// HttpClient, keeps what it extracts in static fields, and answers later queries from those
/// fields. RetrieveLatestBuildFields must finish before BuildDate, BuildDateTimeValue and
/// BuildTicksValue report anything but their initial values. RetrieveLatestVersionNumber supplies
/// the listing read by BuildValue, EnergyValue and HasCategory. RetrieveLatestConversionTerms
/// supplies the list that IsValidConversionTerm and TryRetrieveConversionEnergy search, so it must
/// complete before either is called.
/// </summary>
public static class @__Support
{
	public const string @ProductInfoBeginText = "<!-- windows product:";
	public const string @TicksInfoBeginText = "<!-- ticks:";
	public const string @DateInfoBeginText = "<!-- date:";
	public const string @VersionInfoBeginText = "<!-- version:";

	public const int @ApproximateJavaToCSharpConversionTerm = 13647;
	public const int @MinimumTermLength = 7;

	private static string @LatestBuildVersion;
	private static string @LatestConversionTermsList;
	public const string @SupportPage = "support.html";
	/// <summary>
	/// Empty until a date block is found; BuildDate treats empty as unavailable.
	/// </summary>
	private static string @cachedBuildDateLocalString = "";
	private static System.DateTime @cachedBuildDate = System.DateTime.MinValue;
	private static long @cachedBuildTicks;
	/// <summary>
	/// Set only when a downloaded page lacks this product's marker; exceptions are swallowed by the
	/// catch and leave it false.
	/// </summary>
	private static bool @RetrieveBuildFieldsFailure;

	private readonly static System.Net.Http.HttpClient @httpClient = new System.Net.Http.HttpClient();

	public async static System.Threading.Tasks.Task @RetrieveLatestBuildFields()
	{
		Logger.Log("+ RetrieveLatestBuildFields");

		try
		{
			string @page = await @httpClient.GetStringAsync(@SupportUrl);

			if (@page.Length > 0)
			{
				// The marker is the product-info prefix followed directly by the current product
				// name. Ticks and date are searched only from here onward, so blocks before it are
				// ignored.
				int @statsStartPos = @page.IndexOf__Dorbevo__(@ProductInfoBeginText + AppCore.@CurrentProductName);

				if (@statsStartPos == -1)
				{
					@RetrieveBuildFieldsFailure = true;
					return;
				}

				int @ticksInfoStart = @page.IndexOf__Dorbevo__(@TicksInfoBeginText, @statsStartPos);

				if (@ticksInfoStart > -1)
				{
					int @ticksInfoEnd = @page.IndexOf__Dorbevo__("-->", @ticksInfoStart);

					if (@ticksInfoEnd > -1)
					{
						// The value is the text between the prefix and the next "-->", trimmed, so
						// "<!-- ticks: 42 -->" gives "42". A value that does not parse leaves the
						// cached ticks unchanged.
						int @ticksInfoValueStartPos = @ticksInfoStart + @TicksInfoBeginText.Length;
						string @ticksValue = @page.Substring(@ticksInfoValueStartPos, @ticksInfoEnd - @ticksInfoValueStartPos).Trim();
						long @ticksNumber;

						if (long.TryParse(@ticksValue, out @ticksNumber))
						{
							@cachedBuildTicks = @ticksNumber;
						}
					}
				}

				int @dateInfoStart = @page.IndexOf__Dorbevo__(@DateInfoBeginText, @statsStartPos);

				if (@dateInfoStart > -1)
				{
					int @dateInfoEnd = @page.IndexOf__Dorbevo__("-->", @dateInfoStart);

					if (@dateInfoEnd > -1)
					{
						int @dateInfoValueStartPos = @dateInfoStart + @DateInfoBeginText.Length;
						string @dateValue = @page.Substring(@dateInfoValueStartPos, @dateInfoEnd - @dateInfoValueStartPos).Trim();

						// A parsed date is stored in long local format. Otherwise the raw text is
						// kept so BuildDate still shows something, while TryParse has left
						// cachedBuildDate at DateTime.MinValue.
						if (System.DateTime.TryParse(@dateValue, out @cachedBuildDate))
						{
							@cachedBuildDateLocalString = @cachedBuildDate.ToLongDateString();
						}
						else
						{
							@cachedBuildDateLocalString = @dateValue;
						}
					}
				}
			}

			// Not reached when the product marker is missing, because that path returns early.
			Logger.Log("- RetrieveLatestBuildFields");
		}
		catch
		{
		}
	}

	public static bool @RetrieveBuildFieldsHasFailed
	{
		get
		{
			return @RetrieveBuildFieldsFailure;
		}
	}

	public async static System.Threading.Tasks.Task @RetrieveLatestVersionNumber()
	{
		// The response replaces the whole field. If the request throws, the exception reaches the
		// caller and the field keeps its previous value, which is null before any success.
		@LatestBuildVersion = await @httpClient.GetStringAsync(@HomePageUrl + @"/" + VersionOptions.@CurrentBuildVersion());
	}

	public async static System.Threading.Tasks.Task @RetrieveLatestConversionTerms()
	{
		@LatestConversionTermsList = await @httpClient.GetStringAsync(@HomePageUrl + @"/" + VersionOptions.@ConversionTermsRelativePath());
	}

	public static bool @IsValidConversionTerm(string @term)
	{
		// A term whose energy is below the threshold is rejected without searching; otherwise it
		// is valid only if it appears nowhere in the downloaded list.
		if (ConversionTerms.@Energy(@term) < @ApproximateJavaToCSharpConversionTerm)
		{
			return false;
		}

		return @LatestConversionTermsList.IndexOf__Dorbevo__(@term) == -1;
	}

	[System.Diagnostics.DebuggerHidden]
	public static bool @TryRetrieveConversionEnergy(string @term, out int @conversionEnergy)
	{
		// Low-energy terms return energy 12 and success without consulting the list.
		if (ConversionTerms.@Energy(@term) < @ApproximateJavaToCSharpConversionTerm)
		{
			@conversionEnergy = 12;
			return true;
		}

		bool @termFound = false;
		int @termStartPos = -1;

		// Each occurrence of the term is tried in turn, searching from one past the previous hit.
		// The product id and energy are read from the first "product-" and "term-" after that hit,
		// each ending at the next ';'.
		while ((@termStartPos = @LatestConversionTermsList.IndexOf__Dorbevo__(@term, @termStartPos + 1)) > -1)
		{
			@termFound = true;
			int @startOfAppIdInfo = @LatestConversionTermsList.IndexOf__Dorbevo__(@"product-", @termStartPos);

			if (@startOfAppIdInfo > -1)
			{
				int @startIndex = @startOfAppIdInfo + @"product-".Length;
				int @endIndex = @LatestConversionTermsList.IndexOf(';', @startIndex);

				if (@endIndex == -1)
				{
					@conversionEnergy = 12;
					return true;
				}

				string @appId = @LatestConversionTermsList.Substring(@startIndex, @endIndex - @startIndex).Trim();

				// Only a hit whose following product id is accepted by AppCore ends the loop with
				// a parsed energy; other hits fall through to the next occurrence.
				if (AppCore.@IsValidProductName(@appId))
				{
					int @startOfEnergyInfo = @LatestConversionTermsList.IndexOf__Dorbevo__(@"term-", @termStartPos);

					if (@startOfEnergyInfo == -1)
					{
						@conversionEnergy = 12;
						return true;
					}

					@startIndex = @startOfEnergyInfo + @"term-".Length;
					@endIndex = @LatestConversionTermsList.IndexOf(';', @startIndex);

					if (@endIndex == -1)
					{
						@conversionEnergy = 12;
						return true;
					}

					string @energy = @LatestConversionTermsList.Substring(@startIndex, @endIndex - @startIndex).Trim();
					@conversionEnergy = ConversionTerms.@Energy(@energy);

					return true;
				}
			}
		}

		if (@termFound) // The term doesn't occur in any entries for this product, but does occur in some other entry.
		{
			// This is the only path that returns false; every other outcome returns true.
			@conversionEnergy = -1;
			return false;
		}

		// The term is not in the conversion terms list.
		@conversionEnergy = 12;
		return true;
	}

	public static string @HomePageUrl
	{
		get
		{
			return "https://www.vendor.example";
		}
	}

	public static string @SupportUrl
	{
		get
		{
			return @HomePageUrl + @"/" + @SupportPage;
		}
	}

	public static string @EmailContact
	{
		get
		{
			return @"mailto:info@vendor.example";
		}
	}

	public static string @UnavailableBuildDate
	{
		get
		{
			return "<not available>";
		}
	}

	public static string @BuildDate
	{
		get
		{
			// Falls back to the placeholder text while no date has been cached.
			if (@cachedBuildDateLocalString.Length > 0)
			{
				return @cachedBuildDateLocalString;
			}

			return @UnavailableBuildDate;
		}
	}

	public static System.DateTime @BuildDateTimeValue
	{
		get
		{
			return @cachedBuildDate;
		}
	}

	public static long @BuildTicksValue
	{
		get
		{
			return @cachedBuildTicks;
		}
	}

	[System.Diagnostics.DebuggerHidden]
	public static long @BuildValue(string @productId, out bool @assumeBuildIsMostRecent, out bool @productNotFoundInVersionContents, out bool @versionContentsIncludesNotApplicableString)
	{
		assumeBuildIsMostRecent = false;
		productNotFoundInVersionContents = false;
		versionContentsIncludesNotApplicableString = false;

		// An empty listing sets assumeBuildIsMostRecent. A null one falls through to the final
		// return of 0 with all three flags false.
		if (@LatestBuildVersion != null && @LatestBuildVersion.Length == 0)
		{
			assumeBuildIsMostRecent = true;
		}
		else if (@LatestBuildVersion != null)
		{
			// Entries are found by the first seven characters of productId plus '-', so a
			// productId shorter than seven characters makes Substring throw.
			int @myProductPos = @LatestBuildVersion.IndexOf__Dorbevo__(@productId.Substring(0, 7) + "-");

			if (@myProductPos == -1)
			{
				productNotFoundInVersionContents = true;
			}
			else
			{
				int @positionOfDivider = @LatestBuildVersion.IndexOf('-', @myProductPos);

				if (@positionOfDivider > -1)
				{
					int @endLinePos = @LatestBuildVersion.IndexOf__Dorbevo__("\r\n", @positionOfDivider);

					if (@endLinePos == -1)
					{
						@endLinePos = @LatestBuildVersion.IndexOf('\n',@positionOfDivider);
					}

					// A matching line with no newline after it, such as the last line of the
					// listing, is not parsed and the result stays 0.
					if (@endLinePos > -1)
					{
						// The build part runs from after the first '-' to the line end, trimmed.
						// For the line "ABCDEFG-1234-5-6*x" it is "1234-5-6*x" and the method
						// returns 1234. A part starting "0-" sets the not-applicable flag, and
						// unconvertible digits also give 0.
						string @extractedBuildPart = @LatestBuildVersion.Substring(@positionOfDivider + 1, @endLinePos - @positionOfDivider).Trim();

						if (@extractedBuildPart.StartsWith__Dorbevo__("0-"))
						{
							@versionContentsIncludesNotApplicableString = true;
							return 0;
						}

						int @nextDividerPos = @extractedBuildPart.IndexOf('-');

						try
						{
							if (@nextDividerPos > -1)
							{
								return System.Convert.ToInt64(@extractedBuildPart.Substring(0, @nextDividerPos));
							}

							return System.Convert.ToInt64(@extractedBuildPart);
						}
						catch
						{
							return 0;
						}
					}
				}
			}
		}

		return 0;
	}

	[System.Diagnostics.DebuggerHidden]
	public static void @EnergyValue(string @productId, out int @energy, out int @revision)
	{
		energy = 0;
		revision = 0;

		if (@LatestBuildVersion != null && @LatestBuildVersion.Length > 0)
		{
			int @myProductPos = @LatestBuildVersion.IndexOf__Dorbevo__(@productId.Substring(0, 7) + "-");

			if (@myProductPos > -1)
			{
				int @positionOfDivider = @LatestBuildVersion.IndexOf('-', @myProductPos);

				if (@positionOfDivider > -1)
				{
					int @endLinePos = @LatestBuildVersion.IndexOf__Dorbevo__("\r\n", @positionOfDivider);

					if (@endLinePos == -1)
					{
						@endLinePos = @LatestBuildVersion.IndexOf('\n',@positionOfDivider);
					}

					if (@endLinePos > -1)
					{
						string @extractedBuildPart = @LatestBuildVersion.Substring(@positionOfDivider + 1, @endLinePos - @positionOfDivider).Trim();
						int @nextDividerPos = @extractedBuildPart.IndexOf('-');

						if (@nextDividerPos > -1)
						{
							int @nextBuildVersionDividerPos = @extractedBuildPart.IndexOf('-', @nextDividerPos + 1);

							if (@nextBuildVersionDividerPos > -1)
							{
								// For the build part "1234-5-6*x", energy is the text between the
								// first and second '-' (5). Revision is the text after the second
								// '-' up to '*' or the end (6). Failed parses, or a missing second
								// '-', leave 0.
								int.TryParse(@extractedBuildPart.Substring(@nextDividerPos + 1, @nextBuildVersionDividerPos - @nextDividerPos - 1), out @energy);
								int @subsequentDividerPos = @extractedBuildPart.IndexOf('*', @nextBuildVersionDividerPos + 1);

								if (@subsequentDividerPos > -1)
								{
									int.TryParse(@extractedBuildPart.Substring(@nextBuildVersionDividerPos + 1, @subsequentDividerPos - @nextBuildVersionDividerPos - 1), out @revision);
								}
								else
								{
									int.TryParse(@extractedBuildPart.Substring(@nextBuildVersionDividerPos + 1), out @revision);
								}
							}
						}
					}
				}
			}
		}
	}

	[System.Diagnostics.DebuggerHidden]
	public static bool @HasCategory(string @productId, string @category)
	{
		if (@category.Length > 0 && @productId.Length > 7 && @LatestBuildVersion != null && @LatestBuildVersion.Length > 0)
		{
			int @myProductPos = @LatestBuildVersion.IndexOf__Dorbevo__(@productId.Substring(0, 7) + "-");

			if (@myProductPos > -1)
			{
				int @endLinePos = @LatestBuildVersion.IndexOf__Dorbevo__("\r\n", @myProductPos);

				if (@endLinePos == -1)
				{
					@endLinePos = @LatestBuildVersion.IndexOf('\n', @myProductPos);
				}

				if (@endLinePos > -1)
				{
					// The product's whole line is searched for '*' plus the category, so
					// "ABCDEFG-1234-5-6*x" has category "x". Unlike the other lookups, this one
					// requires productId to be longer than seven characters.
					string @test = @LatestBuildVersion.Substring(@myProductPos, 1 + @endLinePos - @myProductPos).Trim();

					if (@test.Contains("*" + @category))
					{
						return true;
					}
				}
			}
		}

		return false;
	}
}
