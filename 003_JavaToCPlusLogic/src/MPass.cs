/*
 * Converts Java source text toward C++ by cutting lambda bodies out of statements into numbered
 * placeholder tokens, and later expanding each token back into a converted "[&]" lambda.
 * LambdaConverter.ExtractLambdas replaces each body with a token and keeps its lines in a static
 * table. ExpandLambdas finds the tokens from right to left, rewrites each lambda head, and runs
 * each body again through MainPass.ConvertLambdaBody before writing everything to the context
 * output. MainPass.Execute splits input into lines and passes each to a ConversionContext,
 * resetting per-file state only for top-level runs. PackageImport rewrites references to an
 * imported class or its package path.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class LambdaConverter
{
	/// <summary>
	/// Each token is this prefix plus the running counter, e.g. "DorbevoLambdaToken3", so
	/// ExpandLambdas can locate it as one whole word.
	/// </summary>
	public const string TokenPrefix = "DorbevoLambdaToken";
	/// <summary>
	/// Maps each token to its body lines; entries are added on extraction and removed on expansion,
	/// and Dictionary.Add throws on a repeated key, so tokenCount must keep growing until Reset.
	/// </summary>
	private static readonly Dictionary<string, List<string>> lambdaBodies = new Dictionary<string, List<string>>();
	private static int tokenCount;

	public static void Reset()
	{
		tokenCount = 0;
		lambdaBodies.Clear();
	}

	/// <summary>
	/// text is the current converted line, and sourceLines[index] is its source line; multi-line
	/// bodies are read from, and removed from, the lines after index.
	/// </summary>
	public static void ExtractLambdas(ref string text, List<string> sourceLines, int index, ref int position, ConversionContext context)
	{
		const string LAMBDA = "->";

		int x = -1;
		// The search resumes one past each arrow, so an arrow that follows an inserted token is
		// still found.
		while ((x = StringUtil.IndexOfOutsideStrings(text, LAMBDA, x + 1, true)) > -1)
		{
			if (AppCore.CancelRequested)
				return;
			int end = x + LAMBDA.Length;
			// If the arrow is the last non-blank text, the body starts on a later line (def1). If
			// '{' follows the arrow, after any blanks, the body is on this line (def2).
			bool def1 = end == text.AsSpan().TrimEnd().Length;
			bool def2 = !def1 && end < text.Length && text.Substring(end).TrimStart().StartsWith('{');

			if (AppCore.CancelRequested)
				return;
			if (def2)
			{

				// For def2 the first '{' after the arrow opens the body; e.g. "f(x -> { a(); });"
				// becomes "f(x -> DorbevoLambdaToken1);" and "a();" is stored under that token.
				int curlyOpenPosition = text.IndexOf('{', end);

				int curlyClosingPosition = Brackets.FindClosing(text, curlyOpenPosition);
				if (curlyClosingPosition > -1)
				{
					tokenCount++;
					string token = TokenPrefix + tokenCount;
					string tempstr = text.Substring(curlyOpenPosition + 1, curlyClosingPosition - curlyOpenPosition - 1).Trim();
					text = StringEx.ReplaceAt(text, curlyOpenPosition, 1 + curlyClosingPosition - curlyOpenPosition, token);
					BodyNormalizer.Normalize(ref tempstr);

					int tempInt = 0;
					tempstr = CodeFormatter.Format(tempstr, out tempInt, true, false, "", true);
					List<string> lines = StringUtil.SplitLines(tempstr);
					List<string> newLines = new List<string>();
					// The stored braces sit at the statement's indentation and every body line one
					// Indentation.Unit deeper.
					string s = StringUtil.GetIndentation(text);
					newLines.Add(s + "{");
					foreach (var line in lines)
						newLines.Add(s + Indentation.Unit + line);
					newLines.Add(s + "}");

					lambdaBodies.Add(token, newLines);
				}
			}
			else if (def1)
			{
				List<string> tempList = new List<string>();

				string tempstr = "";
				bool curliesFound = false;
				// The body's lines keep their place under the statement, whose indentation the
				// conversion may have changed (the .cpp text, a namespace), as def2 places them.
				string sourceIndentation = StringUtil.GetIndentation(sourceLines[index]);
				// Lines before the first line that starts with '{' are kept as part of the body;
				// from that line on, each code line is converted and appended to tempstr until the
				// braces balance.
				for (int j = index + 1; j < sourceLines.Count; j++)
				{
					string line = sourceLines[j].TrimEnd();
					if (line.StartsWith(sourceIndentation, StringComparison.Ordinal))
						line = StringUtil.GetIndentation(text) + line.Substring(sourceIndentation.Length);
					if (!curliesFound && StringUtil.StartsWithAfterIndent(line, 0, '{', true))
						curliesFound = true;
					if (curliesFound)
					{
						if (line.Length > 0 && !StringUtil.StartsWithAfterIndent(line, 0, Comments.Prefix, true, true) && line != "ignore")
						{
							string comment;
							Comments.Extract(ref line, out comment);
							if (AppCore.CancelRequested)
								return;
							// Body lines get the same identifier renames and transformations as
							// ordinary lines, and nested lambdas inside them are extracted
							// recursively.
							TaggedCodeAnalyser.Instance.ReplaceIdentifiers(ref line, context.TypeRenames);
							TaggedCodeAnalyser.Instance.ReplaceIdentifiers(ref line, context.QualifiedTypeRenames);
							Transformations.Transform(ref line, sourceLines, j);
							ExtractLambdas(ref line, sourceLines, j, ref position, context);
							// tempstr joins the block's lines without separators, so a position in
							// it minus the old length gives a position in this line; e.g. tempstr
							// "{  a();" (7 chars) plus line "  });" puts '}' at 9, stringPos 2,
							// and ");" goes after the token.
							int tempstrLength = tempstr.Length;
							tempstr += line;
							int curlyOpenPos = tempstr.IndexOf('{');
							int curlyCPos = Brackets.FindClosing(tempstr, curlyOpenPos);
							if (curlyCPos > -1)
							{
								tokenCount++;
								string token = TokenPrefix + tokenCount;
								int stringPos = curlyCPos - tempstrLength;
								if (stringPos + 1 < line.Length)
									text = text + " " + token + line.Substring(stringPos + 1);
								else
									text = text + " " + token;

								// When the statement is still open after the body, e.g. it ends
								// with ")" rather than ";", following source lines are appended
								// until one ends with ';'.
								if (!LineAnalyzer.IsComplete(text) && !text.EndsWith(';'))
								{
									// j2 is incremented and decremented, so it stays at j + 1;
									// each RemoveAt moves the next line into that slot, and the
									// loop stops at a ';' line or the end of the list.
									for (int j2 = j + 1; j2 < sourceLines.Count; j2++, j2--)
									{
										string line2 = sourceLines[j2].TrimEnd();
										string comment2 = "";
										if (line2.Length > 0 && !StringUtil.StartsWithAfterIndent(line2, 0, Comments.Prefix, true, true) && line2 != "ignore")
										{
											Comments.Extract(ref line2, out comment2);
											if (AppCore.CancelRequested)
												return;
											Transformations.Transform(ref line2, sourceLines, j2);
											ExtractLambdas(ref line2, sourceLines, j2, ref position, context);
										}
										text = text + line2.TrimStart();
										sourceLines.RemoveAt(j2);
										if (line2.EndsWith(';'))
											break;
									}
								}

								// The consumed body lines are removed only after the trailing
								// lines, which come later in the list, so indices index + 1 to j
								// are still valid.
								for (int k = j; k >= index + 1; k--)
									sourceLines.RemoveAt(k);

								// Only the part of the closing line up to the '}' belongs to the
								// body; the rest was moved into text after the token.
								if (comment.Length > 0)
									tempList.Add(line.Substring(0, stringPos + 1) + " " + Comments.Marker + comment);
								else
									tempList.Add(line.Substring(0, stringPos + 1));
								lambdaBodies.Add(token, tempList);

								// The outer while then keeps searching text, which now includes
								// any tail moved after the token.
								break;
							}
							else
							{
								if (comment.Length > 0)
									tempList.Add(line + " " + Comments.Marker + comment);
								else
									tempList.Add(line);
							}
						}
						else//comment or empty line in the block
							tempList.Add(line);
					}
					else//lines before the block
						tempList.Add(line);
				}
			}
		}
	}

	/// <summary>
	/// Each token is replaced by its converted body; returns true only if at least one body was
	/// written to context.Output.
	/// </summary>
	public static bool ExpandLambdas(ref string text, ConversionContext context, bool applyClassName)
	{
		Stack<List<string>>? blocks = null;
		int x = -1;
		List<string> lines;
		// Text is cut at each token found, so the next search from the end reaches the token to
		// its left.
		while ((x = StringEx.LastIndexOfWord(text, TokenPrefix, text.Length - 1)) > -1)
		{
			if (AppCore.CancelRequested)
				return false;
			string id = Identifiers.GetIdentifierAt(text, x);
			// Stops and returns false, writing nothing, when the word is not a known token.
			if (id.Length == 0)
				return false;
			if (!lambdaBodies.ContainsKey(id))
				return false;

			string arrowEndStr;
			int arrowEndPos = x + id.Length;
			if (arrowEndPos < text.Length)
				arrowEndStr = text.Substring(arrowEndPos);
			else
				arrowEndStr = "";

			// Only the text before the token, which ends with the lambda head, stays in text; what
			// followed is kept in arrowEndStr.
			text = text.Substring(0, x).TrimEnd();

			lines = lambdaBodies[id];
			ConvertLambdaHead(ref text, context, lines);

			ConvertBody(lines, context, applyClassName, context.ClassName);

			if (arrowEndStr.Length > 0)//the semi-colon or comma or any contents that followed the lambda token
			{
				lines[lines.Count - 1] += arrowEndStr;
			}
				
			if (blocks == null)
				blocks = new Stack<List<string>>();
			// Blocks are pushed right to left and popped left to right; with tokens A then B, the
			// output is the head text, then A's body with the text between A and B, then B's body
			// with the statement's tail.
			blocks.Push(lines);
			lambdaBodies.Remove(id);
		}

		if (blocks != null)
		{
			if (text.Length > 0)
				context.Output.Append("\r\n" + text);
			while (blocks.Count > 0)
			{
				List<string> block = blocks.Pop();
				for (int i = 0; i < block.Count; i++)
					context.Output.Append("\r\n" + block[i]);
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Rewrites the last "=&gt;" head at the end of text into a C++ "[&amp;] (...)" capture-all
	/// lambda head; returns true when it did so.
	/// </summary>
	private static bool ConvertLambdaHead(ref string text, ConversionContext context, List<string>? lines)
	{
		const string ARROW = "=>";
		if (StringEx.ContainsWord(text, ARROW))
		{
			bool def = false;
			int x = StringEx.LastIndexOfWord(text, ARROW);

			char cPrev = StringUtil.NonSpaceCharBefore(text, x - 1);
			// Parenthesised parameters: e.g. "run((a, b) =>" becomes "run(" + "[&] (" + the
			// converted list + ")", dropping the arrow.
			if (cPrev == ')')
			{
				int pOpPos = text.LastIndexOf(')');
				int pClPos = Brackets.FindOpening(text, pOpPos);
				if (pClPos > -1)
				{
					string parameterList = Brackets.GetInside(text, pClPos);
					string replacement = "";
					string outParams;
					outParams = ParameterConverter.ConvertParameters(parameterList, out int count, false, false, "", ref replacement, true, true, context.OpenBlocks.Count, false, null);
					context.Includes.Register(outParams);
					text = text.Substring(0, pClPos) + "[&] (" + outParams + ")";
					def = true;
				}
			}
			else
			{
				// A single untyped parameter gets std::any or a void pointer type, depending on
				// Options.CPlusOptions.UseStdAny.
				string id = Identifiers.GetIdentifierBefore(text, x - 1);
				int pClPos = StringEx.LastIndexOfWord(text, id, x);

				if (Options.CPlusOptions.UseStdAny)
					text = text.Substring(0, pClPos) + "[&] (std::any " + id + ")";
				else
					text = text.Substring(0, pClPos) + "[&] (void" + Transformations.PointerSuffix("*") + id + ")";
				def = true;
			}
			if (def)
			{
				//insert lambda into Action or Func delegate and update added parameters with known type or set as type cast to void* for generic access or std::any
				int pos = StringEx.LastIndexOfWord(text, "[&]");
				char c = StringUtil.NonSpaceCharBefore(text, pos - 1);
				// Only an assignment qualifies; a '=' or '!' before the '=' marks "==" or "!=",
				// which is a comparison.
				if (c == '=')
				{
					int pos2 = text.LastIndexOf('=', pos - 1);
					char c2 = StringUtil.NonSpaceCharBefore(text, pos2 - 1);
					if (c2 != '=' && c2 != '!')
					{
						string idStr = Identifiers.GetIdentifierBefore(text.Substring(0, pos2).TrimEnd(), -1);
						if (idStr.Length > 0)
						{
							CodeTag? tag = TaggedCodeAnalyser.Instance.FindTag(idStr);
							if (tag != null && tag.Item.IsDelegate)
							{
								int brack2Pos = text.IndexOf(']', pos2 + 1);
								if (brack2Pos + 1 < text.Length && StringUtil.CharAt(text, brack2Pos + 1) == '(')
								{
									int pOpPos = text.IndexOf('(', brack2Pos + 1);
									int pClPos = Brackets.FindClosing(text, pOpPos);
									if (pClPos > -1)
									{
										string oldparams = Brackets.GetInside(text, pOpPos, pClPos);
										if (oldparams.Length > 0)
										{
											List<string> types2 = new List<string>();
											string nameStr = tag.Item.Name;
											bool newDeclaredInBlock;
											List<string> paramList = StringUtil.SplitAtPrimaryDelimiter(oldparams, ',', false);

											newDeclaredInBlock = tag.Item.IsDeclaredInBlock;

											//get cast types back from the lambda head ex. Action<object*, long*>
											string tStr = Brackets.GetInside(nameStr, 0, nameStr.Length - 1);
											if (tStr.EndsWith(')'))
											{
												int pOpPos2 = Brackets.FindOpening(tStr, tStr.Length - 1);
												if (pOpPos2 > -1)
												{
													string tStr2 = Brackets.GetInside(tStr, pOpPos2, tStr.Length - 1);
													if (tStr2.Length > 0)
													{
														List<string> types3 = StringUtil.SplitAtPrimaryDelimiter(tStr2, ',', false);
														for (int i = 0; i < types3.Count; i++)
															types2.Add(types3[i].Trim().TrimEnd(new char[] { '*', ' ' }));
													}
												}
											}

											// Parameters with other types are kept as written; the
											// rewritten list replaces the text inside the lambda's
											// parentheses.
											if (types2.Count > 0)
											{
												string str = "";
												for (int i = 0; i < paramList.Count; i++)
												{
													if (i > 0)
														str += ", ";
													string p2 = paramList[i].Trim();
													if (StringEx.BeginsWith(p2, "std::any"))
													{
														string name = p2.Substring("std::any".Length).TrimStart();
														str = str + types2[i] + " " + name;
													}
													else
													{
														string p3 = StringEx.RemoveSpaces(p2);
														if (StringEx.BeginsWith(p3, "void*") || StringEx.BeginsWith(p3, "Object*") || StringEx.BeginsWith(p3, "object*"))
														{
															int ptrPos = p2.IndexOf('*');
															string name = p2.Substring(ptrPos + 1).Trim();
															str = str + types2[i] + " " + name;
														}
														else
															str += p2;
													}
												}
												text = StringEx.ReplaceAt(text, pOpPos + 1, pClPos - pOpPos - 1, str);
											}
											//adding return to lambda
											if (newDeclaredInBlock && lines != null && StringUtil.StartsWithAfterIndent(lines[0], 0, '{', true))
											{
												int ind1 = LineSearch.NextCodeLine(lines, 1);
												//first line after { is checked for being only one line then line with } ending
												if (ind1 > -1)
												{
													int ind2 = LineSearch.NextCodeLine(lines, ind1 + 1);
													// Adds "return" only when the body has exactly one
													// code line between its braces and that line does
													// not already start with "return".
													if (ind2 > -1 && StringUtil.StartsWithAfterIndent(lines[ind2], 0, '}', true) && !StringUtil.StartsWithAfterIndent(lines[ind1], 0, "return", true, true))
														lines[ind1] = StringUtil.GetIndentation(lines[ind1]) + "return " + lines[ind1].TrimStart();
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// Returns true once the head is rewritten, even when the delegate typing above did
				// not apply.
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The lines are joined with CRLF, converted as one lambda-body pass, and replaced in place, so
	/// the caller's list, which is the one stored for the token, holds the result.
	/// </summary>
	private static void ConvertBody(List<string> lines, ConversionContext context, bool applyClassName, string className)
	{
		string tempstr = "";
		for (int i = 0; i < lines.Count; i++)
		{
			string l = lines[i];
			if (applyClassName)
				Transformations.ApplyClassName(ref l, className);
			if (i > 0)
				tempstr += "\r\n";
			tempstr += l;
		}
		BlockCounter.Reset();
		tempstr = MainPass.ConvertLambdaBody(tempstr, context);

		lines.Clear();
		lines.AddRange(StringUtil.SplitLines(tempstr));
	}

	public static void Release() => Reset();
}
/// <summary>
/// Holds one import (package, full dotted name, simple class name, replacement text) and
/// substitutes the replacement for references to it.
/// </summary>
internal sealed class PackageImport
{
	private readonly string packageName;
	private readonly string fullName;
	private readonly string className;
	private readonly string replacement;

	public PackageImport(string packageName, string fullName, string className, string replacement)
	{
		this.packageName = packageName;
		this.fullName = fullName;
		this.className = className;
		this.replacement = replacement;
	}
	/// <summary>
	/// A dotted name always gets the replacement; a simple name gets it only for java.lang, for
	/// java.util under C-style output with FixImports, or when ImportResolver reports it imported,
	/// and never when it is a variable name.
	/// </summary>
	public string GetReplacementFor(string name)
	{
		if (name.IndexOf('.') == -1)
		{
			if (TaggedCodeAnalyser.Instance.IsVariableName(name))//avoiding variable names with java package names
				return "";
			if (packageName == "java.lang")
				return replacement;
			if (ConversionState.CStyleOutput && Options.Imports.FixImports && packageName == "java.util")
				return replacement;
			if (ImportResolver.IsImported(name, fullName))
				return replacement;
		}
		else
		{
			return replacement;
		}
		return "";
	}
	/// <summary>
	/// Replaces, in order, the dotted full name, its "::" form, then the bare class name; a match
	/// followed by '.' or ':' is left alone, since it is part of a longer path or scope.
	/// </summary>
	public void ReplaceReferences(ref string text)
	{
		if (!text.Contains(className))
			return;
		if (replacement.Length == 0)
			return;

		//replace full package path
		int x = -1;
		while ((x = StringUtil.IndexOfWholeWord(text, fullName, x + 1, true)) > -1)
		{
			if (AppCore.CancelRequested)
				return;
			char next = StringUtil.CharAt(text, x + fullName.Length);
			switch (next)
			{
				case '.':
					break;
				case ':':
					break;
				default:
					text = StringEx.ReplaceAt(text, x, fullName.Length, replacement);
					break;
			}
		}

		if (fullName.IndexOf('.') > -1)
		{
			string str2 = fullName.Replace(".", "::");
			int x2 = -1;
			while ((x2 = StringUtil.IndexOfWholeWord(text, str2, x2 + 1, true)) > -1)
			{
				if (AppCore.CancelRequested)
					return;
				char next = StringUtil.CharAt(text, x2 + str2.Length);
				switch (next)
				{
					case '.':
						break;
					case ':':
						break;
					default:
						text = StringEx.ReplaceAt(text, x2, str2.Length, replacement);
						break;
				}
			}
		}

		//replace class name
		int x3 = -1;
		while ((x3 = StringUtil.IndexOfWholeWord(text, className, x3 + 1, true)) > -1)
		{
			if (AppCore.CancelRequested)
				return;
			char next = StringUtil.CharAt(text, x3 + className.Length);
			switch (next)
			{
				case '.':
					break;
				case ':':
					break;
				default:
					// If the class name is also a variable name, the method returns here, skipping
					// any further class-name matches.
					if (TaggedCodeAnalyser.Instance.IsVariableName(className))//avoiding variable names with java package names
						return;
					// Qualified uses of the class name are left as they are.
					if (!ImportResolver.IsQualified(text, x3, className, false))
						text = StringEx.ReplaceAt(text, x3, className.Length, replacement);
					break;
			}
		}
	}
}
/// <summary>
/// Runs the line-by-line conversion, either for a whole file or, nested, for a fragment such as a
/// lambda body.
/// </summary>
public static class MainPass
{
	/// <summary>
	/// The context a nested Execute reuses; Convert and ConvertLambdaBody set it and clear it again
	/// in finally.
	/// </summary>
	private static ConversionContext? activeContext;

	internal static bool IsLambdaBodyPass { get; private set; }
	internal static bool HasStatementsOutsideClass { get; private set; }

	/// <summary>
	/// Runs as a nested pass, but with no context given activeContext is null, so Execute builds a
	/// fresh ConversionContext.
	/// </summary>
	internal static string Convert(string input, bool resetContext = true, ConversionContext? context = null, bool insideClass = false)
	{
		try
		{
			activeContext = (context == null) ? null : context.Root;
			IsLambdaBodyPass = false;
			Execute(input, true, insideClass, resetContext, false, out string str, out _, "", "");

			return str;
		}
		finally
		{
			activeContext = null;
		}
	}
	/// <summary>
	/// Without a context the body comes back unchanged; otherwise the root context is reinitialised
	/// and reused, with IsLambdaBodyPass set for the run.
	/// </summary>
	internal static string ConvertLambdaBody(string input, ConversionContext context)
	{
		if (context == null)
			return input;
		try
		{
			activeContext = context.Root;
			activeContext.Initialize(true);
			IsLambdaBodyPass = true;
			Execute(input, true, true, true, false, out string str, out _, "", "");

			return str;
		}
		finally
		{
			activeContext = null;
		}
	}
	/// <summary>
	/// Converts input into output (main section) and callbackOutput (callback section); on
	/// cancellation both stay empty.
	/// </summary>
	public static void Execute(string input, bool nested, bool insideClass, bool resetContext, bool returnAtEnd, out string output, out string callbackOutput, string filePath, string mainName)
	{
		output = "";
		callbackOutput = "";

		int start = Environment.TickCount;

		bool endWithReturn = returnAtEnd;

		StringBuilder sbOutput = new(); //OOP section
		StringBuilder sbOutputAfter = new(); //callback section

		ConversionContext l;
		// A nested run reuses the active context, so renames, includes and open blocks carry
		// across into the fragment.
		if (nested && activeContext != null)
			l = activeContext;
		else
		{
			l = new ConversionContext();
			l.Initialize(resetContext);
		}
#pragma warning disable format

			l.SetOutput(sbOutput);
		
		List<string> lines = StringUtil.SplitLines(input);

		// Only a top-level run resets file-level state: variables, enclosing types, namespaces,
		// the using section and the preamble.
		if (!nested)
		{
			IsLambdaBodyPass = false;
			HasStatementsOutsideClass = Transformations.HasStatementsOutsideClass(lines);
			VariableRegistry.Instance.Initialize(false, filePath);
			// The enclosing types and the namespace of the previous file are dropped.
			EnclosingTypes.Instance.SetName(false, filePath);

			NamespaceTracker.Reset();
			NamespaceTracker.Initialize();
			JavaToCPlusTranslator.JavaConversion.ClearUsingSection();
			NamespaceTracker.Attach(l.Output, 0);
			Preamble.Clear();
		}

		bool debugTimes = Timing.TimeSubmodules;
		const string mpToken = "MainPass.Execute";
		// i starts at -1 and is incremented before each use, so ProcessLine can move i forward
		// through its ref argument to consume extra lines, and the loop continues after them.
		for (int i = -1; i < lines.Count - 1;)
		{
			if (AppCore.CancelRequested)
				return;
			i++;
			string line = lines[i];
#pragma warning restore format

			if (line == "ignore")//special cases
				continue;
			if (debugTimes)
				Timing.Mark(line, mpToken, filePath, nested);

			l.ProcessLine(ref line, lines, ref i, nested, insideClass, sbOutputAfter, sbOutput, ref endWithReturn, returnAtEnd, filePath);
		}
		if (!nested)
			l.Finish(endWithReturn, sbOutputAfter);

		string str1 = "", str2 = "", str5 = "";
		// Declarations, header and callback header are built only for top-level runs, so a nested
		// output is just the converted lines.
		if (!nested)
		{
			str1 = Preamble.BuildDeclarations(mainName, l.Includes, l.UsesMathConstants, endWithReturn);
			str5 = Preamble.BuildHeader(endWithReturn);
			if (endWithReturn && (!ConversionState.CStyleOutput || sbOutputAfter.Length != 0))
				str2 = Preamble.BuildCallbackHeader(mainName);
		}

		// When a header is added, leading line breaks of the body are removed so it follows the
		// header directly.
		if (str2.Length > 0)
			callbackOutput = str2 + sbOutputAfter.ToString().TrimStart(new char[] { '\r', '\n' });
		else
			callbackOutput = sbOutputAfter.ToString();

		if (str1.Length > 0 || str5.Length > 0)
			output = str1 + str5 + sbOutput.ToString().TrimStart(new char[] { '\r', '\n' });
		else
			output = sbOutput.ToString();
		// A top-level run ends by clearing the current scope, so the next file starts without it.
		if (!nested)
			ConversionState.CurrentScope = "";

		if (debugTimes)
			Timing.Report(filePath, Environment.TickCount - start, "MP");
	}
}
