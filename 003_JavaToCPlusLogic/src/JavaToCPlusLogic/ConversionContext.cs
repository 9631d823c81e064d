/*
 * Turns Java statements into C++ text one line at a time. ConvertLine strips comments and applies
 * renames, lets ProcessBlockLine handle braces and block keywords, sends headers to the Convert
 * helpers and statements through a chain of rewrite passes, and appends the result to
 * CurrentOutput after the WriteLine steps. Headers and control statements push onto OpenBlocks,
 * and a closing brace pops them through PopBlock. In split mode WriteSourceDefinition points
 * CurrentOutput at the source builder, and closing the method points it back at the header
 * builder. SetCurrentOutput must come before the first line, and CloseNamespace after the last.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using LorriVik;
using Copyright.LorriVik.JavaToCPlusLogic;
using JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;
using WelveTor.Logic.Code;
using JavaToCSharpConverter;
using JavaToCPlus;

namespace JavaToCPlusLogic
{
	/// <summary>
	/// Converts Java source one line at a time into header and source text. State carries over
	/// between lines: the block stack OpenBlocks, the flag InMethodBody, the current access modifier, and the
	/// builder CurrentOutput, which split mode switches between header and source output.
	/// </summary>
	internal sealed class ConversionContext
	{
		/// <summary>
		/// ConvertConstructorHeader appends this text to a constructor's trailing comment when the
		/// first this(...) or base(...) call holds a lambda or an anonymous class. In that case the
		/// call stays in the body, with the keyword replaced by a class name, and is not moved into
		/// an initializer list.
		/// </summary>
		public const string ChainedConstructorCallNote = "Dorbevo note: chained constructor call";
		/// <summary>
		/// ConvertMethodHeader and ConvertConstructorHeader reset this to 0. ConvertCatch raises it
		/// for each catch parameter that has no name, giving e1, e2 and so on. Generated names are
		/// therefore unique within one method only, and the count starts again at e1 in the next
		/// method.
		/// </summary>
		private int catchCounter = 0;
		/// <summary>
		/// ConvertClassHeader and ConvertInterfaceHeader clear this, and so does the close of a
		/// class or interface. Because of that, the first member after a type boundary writes its
		/// own label. ProcessAccessModifier and AppendDestructor update it by ref, so they can skip
		/// a label that matches the one in force.
		/// </summary>
		private string currentAccessModifier = "";
		/// <summary>
		/// Method and constructor headers set this from a whole-word static, and EndMethod clears
		/// it. It decides whether final is stripped, whether virtual/override is added, which lock
		/// target ConvertSynchronizedMethod uses, and whether a constructor gets the outerInstance
		/// parameter.
		/// </summary>
		private bool isStaticMember = false;
		/// <summary>
		/// While inEnum is set, this handles each enum body line. StateCopy gives the clone its own
		/// DeepCopy, so a nested pass cannot change the enum state of this pass.
		/// </summary>
		private EnumConverter enumConverter = new EnumConverter();
		/// <summary>
		/// This holds the name of a label line, which is never written, until TakePendingLabel
		/// passes it to the next suitable block and empties it.
		/// </summary>
		private string pendingLabel = "";
		/// <summary>
		/// HandleDeclarationAnnotations assigns this as an out argument on every line that reaches
		/// that step, so later steps read the value for the current line. When it is set,
		/// AddVirtualOrOverride does not append override again. The abstract, native and
		/// interface-member conversions clear it after use, and EndMethod clears it too.
		/// </summary>
		private bool hasOverrideAnnotation = false;
		/// <summary>
		/// ConvertMethodHeader builds this from the converted return type, in vector form when that
		/// option applies. Constructors and EndMethod reset it to null. A return statement's value
		/// is passed through its ConvertValue only while it is non-null.
		/// </summary>
		private IdentifierType returnType = null;
		/// <summary>
		/// Only ConvertConstructorHeader sets this, and EndMethod clears it.
		/// ConvertThisToSharedFromThis receives it for top-level lines.
		/// </summary>
		private bool inConstructor = false;
		/// <summary>
		/// ConvertLine sets this at an enum header, and ProcessBlockLine clears it when the enum
		/// block closes. While it is set, MethodHelper.GetLineStartKind gets it, expression-bodied
		/// lambdas are left alone outside method bodies, and each line goes through
		/// enumConverter.ProcessEnumBodyStatement first.
		/// </summary>
		private bool inEnum = false;
		/// <summary>
		/// ConvertImport feeds static imports to this. Its ImportsSystemAll, ImportsCharacterAll
		/// and ImportsMathAll flags then tell the HardCodedSolutions passes whether unqualified
		/// System, Character and Math members may appear. A StateCopy clone shares this object.
		/// </summary>
		private StaticImportInfo typeMappings = new StaticImportInfo();
		/// <summary>
		/// ConvertPackage sets this and nothing here clears it. Once it is set, top-level lines get
		/// one extra indent unit, CloseNamespace writes a '}', and GetNamespaceIndent returns one
		/// unit for source definitions.
		/// </summary>
		private bool inNamespace = false;
		public bool InMethodBody {get; private set;} = false;
		/// <summary>
		/// This holds the qualified names of the classes and interfaces declared so far. Each
		/// CodeMap.CollectTypeMapIncludes call receives it, so it grows as headers are converted.
		/// </summary>
		public List<string> DeclaredTypeNames {get; private set;} = new List<string>();
		/// <summary>
		/// RecordImportRenames fills this from single-type imports. ConvertLine applies it to each
		/// line before conversion and reverts it with RevertTypeRenames after the type-name passes.
		/// </summary>
		public Dictionary<string, string> TypeRenames {get; private set;} = new Dictionary<string, string>();
		/// <summary>
		/// RecordImportRenames fills this as well. It is applied together with TypeRenames at the
		/// start of each line, but it is not reverted afterwards.
		/// </summary>
		public Dictionary<string, string> QualifiedTypeRenames {get; private set;} = new Dictionary<string, string>();
		/// <summary>
		/// This has no initial value, so a builder must be assigned through SetCurrentOutput before
		/// ConvertLine runs. In split mode it alternates between the header builder and the source
		/// builder.
		/// </summary>
		public StringBuilder CurrentOutput {get; private set;}
		/// <summary>
		/// The innermost block is on top. Count + 1 serves as the scope level for variables that
		/// are registered just before their block is pushed, and for the CloseLocalScope call after
		/// a pop.
		/// </summary>
		public Stack<BlockState> OpenBlocks {get; private set;} = new Stack<BlockState>();
		public IncludeTracker Includes {get; private set;} = new IncludeTracker();
		/// <summary>
		/// This is the leading whitespace of the latest method or constructor header. In split
		/// mode, JavaConversion.Reindent uses it to shift each top-level line written to the source
		/// builder.
		/// </summary>
		public string MethodIndent {get; private set;} = "";
		/// <summary>
		/// ConvertMathMethods sets this through a ref copy, and Initialize(true) resets it.
		/// </summary>
		public bool UsesMathConstants {get; private set;} = false;

		public void SetInMethodBody(bool value)
		{
			this.InMethodBody = value;
		}

		/// <summary>
		/// ConvertLine appends to whatever builder is set here. In split mode it later switches
		/// this itself, to sourceBuilder in WriteSourceDefinition and back to headerBuilder when a
		/// method closes.
		/// </summary>
		public void SetCurrentOutput(StringBuilder builder)
		{
			this.CurrentOutput = builder;
		}

		/// <summary>
		/// Each read of StateCopy builds a new clone. The block stack, both dictionaries, the list and
		/// the enum converter are copied, so the clone can change them without affecting this
		/// instance. Other reference fields, such as typeMappings, Includes, returnType and the
		/// builder, stay shared, because MemberwiseClone copies only references.
		/// </summary>
		public ConversionContext StateCopy => new Func<ConversionContext>(() => {var clone = (ConversionContext) this.MemberwiseClone();
			// Each BlockState is copied through its Copy member, so marking or popping a block in
			// the clone leaves this pass's stack untouched.
			clone.OpenBlocks = CollectionHelper.DeepCopy<BlockState>(this.OpenBlocks, c => c.Copy);
			clone.TypeRenames = CollectionHelper.DeepCopy<string, string>(this.TypeRenames);
			clone.QualifiedTypeRenames = CollectionHelper.DeepCopy<string, string>(this.QualifiedTypeRenames);
			clone.DeclaredTypeNames = CollectionHelper.DeepCopy<string>(this.DeclaredTypeNames, null);
			clone.enumConverter = this.enumConverter.DeepCopy;
			return clone;
		}) ();

		/// <summary>
		/// Converts one line and appends the result to CurrentOutput. line, lineIndex and
		/// splitHeaderAndSource are passed by ref because steps may rewrite the line, reposition
		/// within lines, or change whether the current member is split. With isSubLine set, the
		/// steps tied to a top-level line are skipped: recording its text, the ConversionNotes.CollectStatementResults calls,
		/// closing at end of input, and writing the source definition.
		/// </summary>
		public void ConvertLine(ref string line, List<string> lines, ref int lineIndex, bool isSubLine, bool updateIndentation, StringBuilder sourceBuilder, StringBuilder headerBuilder, ref bool splitHeaderAndSource, bool splitByDefault, string fileName)
		{
			// Later helpers that read ConversionContext.Current, including any nested
			// MainPass.Convert calls, see this instance for the rest of the line.
			current = this;
			this.FileName = fileName;
			// currentIndex starts as a copy of lineIndex. The helpers that insert lines
			// (declaration splitting, lambda extraction, InsertConvertedClasses, EndMethod) move
			// it by ref, while lineIndex itself is changed only through ProcessBlockLine and
			// HandlePassThroughLine.
			var currentIndex = lineIndex;

			if (!isSubLine)
			{
				// This is paired with the ConversionNotes.CollectStatementResults call before the
				// line is appended, so notes raised while converting a top-level line are written
				// just ahead of it.
				ConversionNotes.BeginStatement();
				ConversionSettings.CurrentSourceLine = line;
				// ConversionSettings.CurrentStatement keeps the untouched line for OverridesBaseMethod. ConversionSettings.CurrentSourceLine is refreshed
				// below after each rewrite.
				ConversionSettings.CurrentStatement = line;
			}

			if (!isSubLine || updateIndentation)
			{
				// The indentation is taken from the untouched input before any namespace or
				// MethodIndent shift. ConvertSynchronizedMethod later builds its inserted lines
				// from it.
				StringHelper.CurrentIndentation = StringHelper.GetLeadingWhitespace(line);
			}

			// These locals are set during classification and read after WriteLine. trailingComment
			// is reattached after the line. isMethodHeader adds ';' and the source definition.
			// initializerList feeds that definition. openNamespaceBrace, openCaseBrace and
			// closeDoWhile each emit or close a brace after the line.
			string trailingComment = "";
			var restoreHeaderBuilder = false;
			var isMethodHeader = false;
			var initializerList = "";
			var isDeclaration = false;
			var openNamespaceBrace = false;
			string templateDeclaration = "";
			var openCaseBrace = false;
			var closeDoWhile = false;
			// Lines that skip classification, such as blank lines, comment-start lines and brace
			// lines that reach WriteLine, keep this default. For them the MethodLogic-only steps
			// at WriteLine apply, such as RemoveRedundantContainerConstruction and the snippet
			// closing check.
			var lineType = StatementCategory.MethodLogic;

			// An exception from any step jumps to the catch, which writes it through
			// ConversionNotes.WriteException. The split-mode source definition and the
			// header-builder restore below still run after that.
			try
			{
				if (!isSubLine && line.Length > 0)
				{
					// Inside a package namespace every top-level line gets one more indent unit.
					// AddOuterInstanceMembers removes one unit from the lines it inserts because
					// of this step.
					if (EnclosingTypes.Instance.NamespaceDepth > 0 && this.inNamespace)
					{
						line = Indentation.IndentString + line;
					}

					// In split mode, a method body goes to the source builder. Its lines are
					// reindented relative to MethodIndent there, because the definition is written
					// with only the namespace indent.
					if (splitHeaderAndSource && this.CurrentOutput == sourceBuilder)
					{
						JavaConversion.Reindent(ref line, this.MethodIndent);
					}
				}

				// A blank line, or one starting with the multi-line comment marker, skips every
				// conversion step and goes straight to WriteLine.
				if (!StringHelper.StartsWithAt(line, 0, CommentHelper.MultiLineCommentStart, true, true) && !string.IsNullOrWhiteSpace(line))
				{
					ConversionLifecycle.Complete();
					// The trailing comment is taken off before any rewrite, so no pass sees its
					// text. It is appended after the converted line further down, behind the
					// multi-line comment marker.
					CommentHelper.Remove(ref line, out trailingComment);
					ConversionSymbolTable.Instance.ApplyTypeRenames(ref line, this.TypeRenames);
					ConversionSymbolTable.Instance.ApplyTypeRenames(ref line, this.QualifiedTypeRenames);
					if (!isSubLine)
					{
						ConversionSettings.CurrentSourceLine = line;
					}

					// When a static initializer is taken out, InsertStaticConstructorClass inserts
					// its replacement into lines. This line then writes nothing, and the notes for
					// the statement are not collected here.
					if (LineConversionHelper.TakeOutStaticInitializer(ref line, lines, lineIndex))
					{
						JavaConversion.InsertStaticConstructorClass(line, lines, lineIndex);
						return;
					}

					if (!this.InMethodBody)
					{
						// Outside method bodies, an empty declaration is removed before the line
						// is classified.
						StatementHelpers.RemoveEmptyDeclaration(ref line, out _);
					}

					bool isAnnotationDefinition;
					// Annotation syntax is removed here, before block-keyword detection and
					// classification, so a header carrying an annotation is recognized by its
					// remaining text.
					LineConversionHelper.HandleDeclarationAnnotations(ref line, isSubLine, this.inEnum, out _, out this.hasOverrideAnnotation, out isAnnotationDefinition, out _);
					// An annotation type definition cannot be converted, so it is recorded as a
					// note and its block is commented out. No further step runs for it.
					if (isAnnotationDefinition)
					{
						ConversionNotes.Add(ConversionIssue.AnnotationDefinitions);
						CodeBlockHelper.CommentOutBlock(ref line, lines, lineIndex);
					}
					else
					{
						if (!isSubLine)
						{
							ConversionSettings.CurrentSourceLine = line;
						}

						bool isBlockLine, stopProcessing;
						// ProcessBlockLine handles lines that start with a brace or with else,
						// try, finally, do or break. It may pop blocks, write closing text, step
						// lineIndex back, or report that the line is finished.
						this.ProcessBlockLine(ref line, out isBlockLine, out stopProcessing, isSubLine, headerBuilder, sourceBuilder, lines, ref lineIndex, ref currentIndex, ref trailingComment, out restoreHeaderBuilder, ref splitHeaderAndSource, splitByDefault);

						// A stop ends ConvertLine at once. WriteLine, note collection, the source
						// definition and the header-builder restore are all skipped, so whatever
						// ProcessBlockLine wrote is the only output for the line.
						if (stopProcessing)
						{
							return;
						}
						else if (!isBlockLine)
						{
							// A line holding only ';' is cleared unless InMethodBody is set. Method,
							// constructor and control headers set that flag, and EndMethod clears
							// it.
							if (line.EndsWith(';') && line.Trim() == ";")
							{
								if (!this.InMethodBody)
								{
									line = "";
								}
							}
							else
							{
								// An arrow-style switch is rewritten in lines, starting at this
								// line, before the line itself is examined.
								CleanupPass.ConvertArrowSwitch(line, lines, lineIndex);
								bool isHandled;

								// A true return means the pass-through helper dealt with the line
								// and nothing more is done. When isHandled is true but the return
								// is false, all rewrite steps are skipped and the line goes to
								// WriteLine unchanged by them.
								if (LineConversionHelper.HandlePassThroughLine(ref line, lines, ref lineIndex, out isHandled))
								{
									return;
								}
								else if (!isHandled)
								{
									// Enum constant lines outside a method body are kept out of
									// the expression-bodied lambda conversion. Inside a method
									// body it always runs.
									if (!this.inEnum || this.InMethodBody)
									{
										JavaConversion.ConvertExpressionBodiedLambda(ref line, lines, lineIndex);
									}

									// Lambda bodies are pulled out before the remaining '->'
									// tokens are replaced as whole words. Otherwise the
									// replacement would also rewrite arrows that ExtractLambdas
									// still has to find.
									LambdaConverter.ExtractLambdas(ref line, lines, lineIndex, ref currentIndex, this);
									line = StringHelper.ReplaceWord(line, "->", "=>", true, true);
									// An import line keeps its package path as written: it is not
									// unmangled, retyped or mapped to functional-interface forms,
									// so ConvertImport receives the original names.
									if (!StringHelper.StartsWithAt(line, 0, "import ", true, true))
									{
										MethodManglers.UnmangleReferences(ref line, lines, lineIndex);
										MethodManglers.ManglePerfectMethodMatches(ref line);
										CustomReplacementHelper.ReplaceTypes(ref line);
										HardCodedSolutions.ConvertFunctionalInterfaces(ref line, Includes);
									}

									string anonymousBaseType, anonymousArguments;
									int anonymousStart, bodyStart, bodyEnd;
									// When this matches, the positions returned bound the
									// anonymous class: anonymousStart in this line, and the body
									// between bodyStart and bodyEnd in lines.
									if (AnonymousInnerClassConverter.IsAnonymousClassStart(line, lines, lineIndex, out anonymousBaseType, out anonymousArguments, out anonymousStart, out bodyStart, out bodyEnd))
									{
										bool convertedToLambda = false;
										string lambdaParameters;
										if (Options.JavaToCSharpConversionOptions.FunctionalInterfacesToFunctionPointers && JavaTypeInfo.IsFunctionalInterface(anonymousBaseType) && LineConversionHelper.TryUnwrapSingleMethod(lines, bodyStart, bodyEnd, out lambdaParameters))
										{
											// The lambda form keeps the text before anonymousStart
											// and ends the line with a capture-all lambda head.
											// For example, with parameters "int x" the tail
											// becomes "[&] (int x)".
											line = line.Substring(0, anonymousStart) + "[&] (" + lambdaParameters + ")";
											convertedToLambda = true;
										}

										// If neither the lambda nor the regular conversion
										// succeeds, the line goes to CodeBlockHelper.CommentOutBlock, the note is
										// added, and all remaining steps are skipped.
										if (!convertedToLambda && !AnonymousInnerClassConverter.ConvertAnonymousClass(ref line, this.InMethodBody, this.isStaticMember, anonymousBaseType, anonymousArguments, lines, lineIndex, anonymousStart, bodyEnd))
										{
											CodeBlockHelper.CommentOutBlock(ref line, lines, lineIndex);
											ConversionNotes.Add(ConversionIssue.AnonymousInnerClassCouldNotBeConverted);
											goto WriteLine;
										}
									}

									// Only ConvertInterfaceMember sets this. When it is true, the
									// classification and every rewrite pass up to
									// ConvertMemberAccessOperators are skipped, and only the
									// type-name steps from ConvertTypeName on still run.
									bool isAbstractMember = false;
									if (this.inEnum)
									{
										bool stopConversion = false, enumLineHandled = false;
										// stopConversion ends the line with no output.
										// enumLineHandled jumps to WriteLine and skips the general
										// passes, which suits a line the enum converter has
										// already finished.
										this.enumConverter.ProcessEnumBodyStatement(ref line, this, lines, lineIndex, ref trailingComment, ref stopConversion, ref enumLineHandled);
										if (stopConversion)
										{
											return;
										}

										if (enumLineHandled)
										{
											goto WriteLine;
										}
									}
									else if (EnclosingTypes.Instance.CurrentClassKind == TypeKind.InterfaceType && !this.InMethodBody)
									{
										// Interface members outside a method body are normalized
										// first. Fields become static final, and body-less methods
										// become pure virtual declarations that bypass the
										// classification below.
										this.ConvertInterfaceMember(ref line, lines, lineIndex, ref templateDeclaration, out isAbstractMember);
										if (!isSubLine)
										{
											CodeMap.CollectTypeMapIncludes(line, splitHeaderAndSource, this.CurrentOutput == sourceBuilder, this.DeclaredTypeNames, isAbstractMember);
										}
									}

									if (!isAbstractMember)
									{
										line = line.TrimEnd();
										// Inside a method body GetLineType is not called, so a
										// class header there counts as MethodLogic and is caught
										// below as a local class.
										if (this.InMethodBody || string.IsNullOrWhiteSpace(line))
										{
											lineType = StatementCategory.MethodLogic;
										}
										else
										{
											// The classification is told whether a block follows
											// and what the current class is called. Its result
											// chooses one header converter, or MethodLogic for
											// ordinary statements.
											lineType = MethodHelper.GetLineType(line, CodeBlockHelper.HasBlock(line, lines, lineIndex), EnclosingTypes.Instance.CurrentClassName());

											switch (lineType)
											{
												case StatementCategory.APIDeclaration:

													this.ConvertNativeDeclaration(ref line, lines, lineIndex, ref templateDeclaration);
													break;
												case StatementCategory.StandardMethodHeader:

													if (MethodHelper.IsAbstractMethod(line))
													{
														this.ConvertAbstractMethodDeclaration(ref line, lines, lineIndex, ref templateDeclaration);
													}
													else
													{
														// An abstract method needs only a declaration and
														// pushes no block. A concrete one pushes a
														// MethodBlock and takes part in the split between
														// header and source.
														this.ConvertMethodHeader(ref line, lines, lineIndex, ref splitHeaderAndSource, splitByDefault, ref isMethodHeader, ref templateDeclaration);
													}

													break;
												case StatementCategory.ConstructorMethodHeader:

													this.ConvertConstructorHeader(ref line, lines, lineIndex, ref splitHeaderAndSource, splitByDefault, ref isMethodHeader, ref trailingComment, ref templateDeclaration, ref initializerList);
													break;
												case StatementCategory.ClassHeader:

													this.ConvertClassHeader(ref line, lines, lineIndex, splitByDefault, ref splitHeaderAndSource, ref trailingComment);
													break;
												case StatementCategory.InterfaceHeader:

													this.ConvertInterfaceHeader(ref line, lines, lineIndex);
													break;
												case StatementCategory.RecordHeader:

													ConversionNotes.Add(ConversionIssue.RecordsNotConverted);
													CodeBlockHelper.CommentOutBlock(ref line, lines, lineIndex);
													goto WriteLine;
												case StatementCategory.EnumHeader:

													this.inEnum = true;
													this.enumConverter.ConvertEnumHeader(ref line, this);
													break;
												case StatementCategory.FieldDeclaration:

													// A static field that declares several names is
													// split into separate lines first. currentIndex
													// moves past the inserted lines.
													if (StringHelper.IndexOfWord(line, Keywords.Static, 0, true) > -1)
													{
														JavaConversion.SplitMultipleDeclarations(ref line, ref currentIndex, lines);
													}

													ArrayHandling.ConvertFieldDeclaration(ref line, EnclosingTypes.Instance.CurrentClassName(), false, false, out _);
													isDeclaration = true;
													// Classes created from anonymous classes in the
													// field initializer are inserted into lines at
													// currentIndex.
													AnonymousInnerClassConverter.InsertConvertedClasses(lines, ref currentIndex);
													break;
												case StatementCategory.ImportStatement:

													bool skipImport;
													// A skipped import produces no output at all. Any
													// other import jumps to WriteLine after
													// package-scope names are qualified, bypassing the
													// statement rewrites.
													this.ConvertImport(ref line, splitHeaderAndSource, sourceBuilder, fileName, out skipImport);
													if (skipImport)
													{
														return;
													}

													ConversionSymbolTable.Instance.QualifyPackageScopeNames(ref line);
													goto WriteLine;
												case StatementCategory.PackageStatement:

													bool packageHandled;
													// ConvertPackage leaves packageHandled false, so the
													// namespace line goes to WriteLine, and the
													// openNamespaceBrace it set adds the '{' right after
													// it.
													this.ConvertPackage(ref line, splitHeaderAndSource, sourceBuilder, isSubLine, ref openNamespaceBrace, out packageHandled);
													if (!packageHandled)
													{
														goto WriteLine;
													}

													return;
											}
										}

										if (lineType == StatementCategory.MethodLogic)
										{
											// A class declared inside a method body cannot be
											// converted, so its block is commented out with a
											// note.
											if (StringHelper.StartsWithAt(line, 0, Keywords.ClassKeyword, true, true))
											{
												ConversionNotes.Add(ConversionIssue.LocalClasses);
												CodeBlockHelper.CommentOutBlock(ref line, lines, lineIndex);
												goto WriteLine;
											}

											if (StringHelper.StartsWithAt(line, 0, "assert", true, true))
											{
												this.ConvertAssert(ref line);
											}
											else if (BlockFinder.IsIfStatement(line))
											{
												this.InMethodBody = true;
												// Braces are added before the IfBlock is pushed. A
												// braceless body then gets its own '{' and '}', and
												// those pair with this block.
												CodeBlockHelper.AddMissingBraces(lines, lineIndex);
												this.ConvertCondition(ref line);

												BlockState ifBlock = new BlockState(BlockType.IfBlock, this, StringHelper.GetLeadingWhitespace(line));
												this.OpenBlocks.Push(ifBlock);
											}
											else if (BlockFinder.IsElseIfStatement(line))
											{
												this.InMethodBody = true;
												this.ConvertCondition(ref line);
												this.OpenBlocks.Push(new BlockState(BlockType.ElseIfBlock, this, StringHelper.GetLeadingWhitespace(line)));
											}
											else if (StatementHelpers.IsForStatement(line))
											{
												CodeBlockHelper.AddMissingBraces(lines, lineIndex);
												this.InMethodBody = true;
												// A ';' between the parentheses marks a counting
												// loop. For example, "for (int i = 0; i < n; i++)"
												// goes to ConvertForLoop, and "for (String s :
												// list)" goes to ConvertForEachLoop.
												int openParen = line.IndexOf('(');
												if (StringHelper.IndexOfCode(BracketHelper.GetBracketContents(line, openParen), ';', 0) > -1)
												{
													this.ConvertForLoop(ref line, lines, lineIndex);
												}
												else
												{
													this.ConvertForEachLoop(ref line, lines, lineIndex);
												}

												// The block is created after the loop conversion, so
												// its indent reflects the rewritten header.
												var forBlock = new BlockState(BlockType.ForBlock, this, StringHelper.GetLeadingWhitespace(line));
												this.OpenBlocks.Push(forBlock);
											}
											else if (BlockFinder.IsWhileStatement(line, out bool isWhileLoop, out bool isDoWhileEnd))
											{
												this.InMethodBody = true;
												if (isWhileLoop)
												{
													this.ConvertCondition(ref line);
													// A while with an empty body, as in "while
													// (busy());", loses its ';'. A new line holding only
													// ';', one indent unit deeper, is inserted below, so
													// AddMissingBraces wraps an explicit empty
													// statement.
													if (line.EndsWith(';'))
													{
														lines.Insert(lineIndex + 1, StringHelper.GetLeadingWhitespace(line) + Indentation.IndentString + ";");
														line = line.TrimEnd(';');
													}

													CodeBlockHelper.AddMissingBraces(lines, lineIndex);

													string whileCondition;
													// The condition is read from the line before
													// ConvertIteratorWhileLoop rewrites it, and it is
													// stored in the WhileBlock that is pushed
													// afterwards.
													JavaConversion.GetIteratorIncrement(line, out whileCondition);

													BlockState whileBlock = new BlockState(BlockType.WhileBlock, whileCondition, this, StringHelper.GetLeadingWhitespace(line));
													IteratorLoopConverter.ConvertIteratorWhileLoop(ref line, lines, lineIndex);
													this.OpenBlocks.Push(whileBlock);
												}
												else if (isDoWhileEnd)
												{
													this.ConvertCondition(ref line);
													// The do-while tail only marks the block for
													// closing. closeDoWhile pops it after this line has
													// been written, so the tail follows the loop body in
													// the output.
													if (this.OpenBlocks.Count > 0 && this.OpenBlocks.Peek().State == BlockType.DoWhileBlock)
													{
														closeDoWhile = true;
													}
												}
											}
											else if (StringHelper.StartsWithAt(line, 0, Keywords.Return, true, true))
											{
												if (this.returnType != null)
												{
													// Only the text after the first occurrence of the
													// return keyword is treated as the value, with
													// trailing ';' and spaces removed.
													int returnPosition = StringExtensions.IndexOfOrdinal(line, Keywords.Return);
													if (returnPosition > -1)
													{
														string returnValue = line.Substring(returnPosition + Keywords.Return.Length).TrimStart().TrimEnd(';', ' ');
														// The line is rebuilt from indent, keyword, value
														// and ';' only when ConvertValue changed the value.
														// Without a recorded return type, the line is left
														// as it is.
														if (this.returnType.ConvertValue(ref returnValue, false))
														{
															line = StringHelper.GetLeadingWhitespace(line) + Keywords.Return + " " + returnValue + ";";
														}
													}
												}
											}
											else if (StringHelper.StartsWithAt(line, 0, Keywords.Catch, true, true))
											{
												this.ConvertCatch(ref line);

												// ConvertCatch registers the exception variable at
												// OpenBlocks.Count + 1 before this push, which is
												// the depth the CatchBlock gets.
												this.OpenBlocks.Push(new BlockState(BlockType.CatchBlock, this, StringHelper.GetLeadingWhitespace(line)));
											}
											else if (StringHelper.StartsWithAt(line, 0, Keywords.Case, true, true))
											{
												this.InMethodBody = true;
												// The case section is wrapped in braces in lines
												// before the pattern check. The top block then
												// decides through ProcessCaseLine whether a '{' must
												// follow this line.
												JavaConversion.WrapCaseSectionInBraces(line, lines, lineIndex, ref currentIndex);
												this.CheckCasePattern(ref line);

												if (this.OpenBlocks.Count > 0)
												{
													this.OpenBlocks.Peek().ProcessCaseLine(ref line, this, lines, lineIndex, ref openCaseBrace);
												}
											}
											else if (StringHelper.StartsWithAt(line, 0, Keywords.Switch, true, true))
											{
												this.InMethodBody = true;
												BlockState switchBlock = new BlockState(BlockType.SwitchBlock, this, StringHelper.GetLeadingWhitespace(line));
												// The SwitchBlock is pushed before
												// ProcessSwitchLine, so the case and break lines
												// that follow find it on top of OpenBlocks.
												this.OpenBlocks.Push(switchBlock);
												switchBlock.ProcessSwitchLine(ref line, lines, lineIndex);

												if (switchBlock.IsSwitchOnString)
												{
													// A switch on a string goes straight to WriteLine
													// without the later passes. ProcessBlockLine drops
													// the break lines inside such a switch.
													goto WriteLine;
												}
											}
											else if (StringExtensions.RemoveSpaces(line) == Keywords.Default + ":")
											{
												this.InMethodBody = true;
												if (this.OpenBlocks.Count > 0)
												{
													bool isCaseHandled;
													this.OpenBlocks.Peek().ProcessDefaultLine(ref line, this, ref openCaseBrace, out isCaseHandled);
													if (isCaseHandled)
													{
														goto WriteLine;
													}
												}
											}
											else if (line.EndsWith(':') && IdentifierHelper.IsIdentifier(line.TrimEnd(':').Trim()))
											{
												// A label is held back and not written. TakePendingLabel hands
												// it to the next block that is not a type, method or
												// constructor, then clears it, so each label is used
												// once.
												this.pendingLabel = line.TrimEnd(':').TrimEnd();
												// The label line itself produces no output.
												return;
											}
											else if (StringHelper.StartsWithAt(line, 0, Keywords.Break + " ", true, true))
											{
												// A labeled break becomes a goto. "break outer;"
												// turns into goto outer followed by
												// MethodHelper.BreakLabelSuffix and ';'. A plain
												// "break;" has no space after the keyword and is not
												// matched here.
												line = StringHelper.ReplaceWord(line, Keywords.Break, "goto", false, true);
												line = line.TrimEnd(';').TrimEnd() + MethodHelper.BreakLabelSuffix + ";";
											}
											else if (StringHelper.StartsWithAt(line, 0, Keywords.Continue + " ", true, true))
											{
												// A labeled continue becomes a goto in the same way,
												// with MethodHelper.ContinueLabelSuffix after the
												// label name.
												line = StringHelper.ReplaceWord(line, Keywords.Continue, "goto", false, true);
												line = line.TrimEnd(';').TrimEnd() + MethodHelper.ContinueLabelSuffix + ";";
											}
											else if (StringHelper.StartsWithAt(line, 0, "synchronized", true, true))
											{
												this.InMethodBody = true;
												var lockBlock = new BlockState(BlockType.LockBlock, this, StringHelper.GetLeadingWhitespace(line));
												// The LockBlock is pushed in both modes, so the '{'
												// and '}' of the synchronized body pair with it.
												this.OpenBlocks.Push(lockBlock);

												if (Options.CPlusOptions.SynchronizedToMutex)
												{
													int braceIndex = ExpressionHelper.NextNonCommentLine(lines, lineIndex + 1);
													if (braceIndex > -1 && StringHelper.StartsWithAt(lines[braceIndex], 0, '{', true))
													{
														int openParen = line.IndexOf('(');
														int closeParen = BracketHelper.FindClosingBracket(line, openParen);
														if (closeParen > -1)
														{
															string lockTarget = BracketHelper.GetBracketContents(line, openParen, closeParen);
															// Locking this becomes a member lock:
															// JavaConversion.SingleClassGenericParameter when it
															// is non-empty, otherwise lock_object, which
															// ConvertClassHeader declares.
															if (lockTarget == Keywords.ThisKeyword)
															{
																string lockField = JavaConversion.SingleClassGenericParameter;
																if (lockField.Length > 0)
																{
																	lockTarget = lockField;
																}
																else
																{
																	lockTarget = "lock_object";
																}
															}

															string lockIndent;
															// In split mode the lock line is indented one more
															// unit, matching the deeper indent the body gets in
															// the source output.
															if (splitHeaderAndSource)
															{
																lockIndent = StringHelper.GetLeadingWhitespace(line) + Indentation.IndentString + Indentation.IndentString;
															}
															else
															{
																lockIndent = StringHelper.GetLeadingWhitespace(line) + Indentation.IndentString;
															}

															lines.Insert(braceIndex + 1, lockIndent + "std::scoped_lock<std::mutex> lock(" + lockTarget + ");");
															// The lock line is inserted after the '{'. The
															// synchronized line itself is dropped, so only the
															// plain braces and the scoped lock remain.
															return;
														}
													}
												}
												else
												{
													ConversionNotes.Add(ConversionIssue.MultithreadLocking);
												}
											}
											else if (StringHelper.StartsWithAt(line, 0, Keywords.Try, true, true) && StringExtensions.StartsWithOrdinal(StringExtensions.RemoveSpaces(line), Keywords.Try + "("))
											{
												this.InMethodBody = true;
												// Without a following block, the try-with-resources
												// header goes on to WriteLine like an ordinary
												// statement.
												if (CodeBlockHelper.HasBlock(line, lines, lineIndex))
												{
													this.ConvertTryWithResources(line, lines, lineIndex, out string resourceCode, out bool _);

													BlockState tryBlock = new BlockState(BlockType.TryWithResourceManagementBlock, this, StringHelper.GetLeadingWhitespace(line));
													this.OpenBlocks.Push(tryBlock);
													// The block is marked as waiting before its '{' is
													// read, so ProcessBlockLine treats the next brace as
													// part of this block and pushes no new one.
													tryBlock.WaitForClosingBrace();

													// The notes are flushed before resourceCode is
													// written. resourceCode replaces the try line, and
													// the return below skips WriteLine.
													ConversionNotes.CollectStatementResults(this.CurrentOutput);
													if (resourceCode.Length > 0)
													{
														this.CurrentOutput.Append(resourceCode);
													}

													return;
												}
											}
											else if (this.InMethodBody && ExpressionHelper.IsJavaVariableDeclaration(line))
											{
												isDeclaration = true;
												ArrayHandling.ConvertLocalDeclaration(ref line, this, lines, lineIndex);
											}

											if (!isSubLine)
											{
												// Statements that must come before this line are
												// written to CurrentOutput now, ahead of the line,
												// which is appended later.
												LineConversionHelper.WriteLeadingStatements(ref line, this.CurrentOutput, lines, lineIndex, this);
											}

											string usingNamespace = EnclosingTypes.Instance.ScopeShortName;
											if (usingNamespace.Length > 0)
											{
												ScopeQualifier.ApplyScopeResolution(ref line, usingNamespace);
											}

											// When the closing of a base reference is commented
											// out, the remaining statement passes are skipped.
											if (JavaConversion.CommentOutBaseClose(ref line))
											{
												goto WriteLine;
											}

											HardCodedSolutions.ConvertSystemOutPrintf(ref line, this.typeMappings.ImportsSystemAll);
											this.ConvertGenericCreations(ref line);
										}

										if (lineType == StatementCategory.MethodLogic || lineType == StatementCategory.FieldDeclaration)
										{
											bool isUnsupportedReference;
											// Method references are handled before the passes that
											// write '::' themselves, such as ConvertEnumMethods
											// and ConvertNewExpressions. Running it later would
											// turn their output into '.' forms.
											this.ConvertMethodReferences(ref line, out isUnsupportedReference);
											if (isUnsupportedReference)
											{
												goto WriteLine;
											}

											HardCodedSolutions.ConvertSystemOutPrint(ref line, this.typeMappings.ImportsSystemAll);
											HardCodedSolutions.ConvertSystemInRead(ref line, this.typeMappings.ImportsSystemAll, isDeclaration, this.CurrentOutput);
											HardCodedSolutions.ConvertStringFormat(ref line);
											HardCodedSolutions.ConvertCharacterMethods(ref line, this.typeMappings.ImportsCharacterAll);
											// A property cannot be passed by ref, so the flag goes
											// through a local and is stored back after the call.
											bool flag = this.UsesMathConstants;
											HardCodedSolutions.ConvertMathMethods(ref line, this.typeMappings.ImportsMathAll, this.Includes, ref flag);
											this.UsesMathConstants = flag;
											HardCodedSolutions.ConvertSizeConstantsAndSystemMethods(ref line);
										}

										// Imports also apply to method and constructor headers, so
										// types named in parameter lists are handled too.
										if (lineType == StatementCategory.MethodLogic || lineType == StatementCategory.FieldDeclaration || lineType == StatementCategory.StandardMethodHeader || lineType == StatementCategory.ConstructorMethodHeader)
										{
											ImportManager.ApplyToLine(ref line, isDeclaration);
										}

										if (lineType == StatementCategory.MethodLogic || lineType == StatementCategory.FieldDeclaration)
										{
											this.ConvertUnsignedRightShift(ref line);
											this.ConvertEnumMethods(ref line);
											HardCodedSolutions.ConvertFileMethods(ref line);
										}

										JavaConversion.ParenthesizeNewExpressions(ref line);
										if (!isSubLine)
										{
											// Type includes are collected for top-level lines. For
											// method and constructor headers the final argument is
											// true.
											CodeMap.CollectTypeMapIncludes(line, splitHeaderAndSource, this.CurrentOutput == sourceBuilder, this.DeclaredTypeNames, lineType == StatementCategory.StandardMethodHeader || lineType == StatementCategory.ConstructorMethodHeader);
										}

										if (lineType == StatementCategory.MethodLogic || lineType == StatementCategory.FieldDeclaration)
										{
											OtherReplacements.ConvertGenericArguments(ref line);
											OtherReplacements.ReplaceInstanceOf(ref line, lines, lineIndex, this);
											if (StringHelper.IndexOfCode(line, ".class", 0, true) > -1)
											{
												ConversionNotes.Add(ConversionIssue.NoEquivalentToClassMethod);
											}

											OtherReplacements.ConvertCasts(ref line);
											this.ParenthesizeCasts(ref line);
										}

										if (lineType == StatementCategory.MethodLogic || lineType == StatementCategory.FieldDeclaration)
										{
											string className = EnclosingTypes.Instance.CurrentClassName();
											ConversionSymbolTable.Instance.ConvertClassFieldReferences(ref line, className, isDeclaration);
											// A symbol-table pass may consume the whole line. An
											// empty result ends ConvertLine with no output, no
											// WriteLine steps and no note collection.
											if (line.Length == 0)
											{
												return;
											}

											ConversionSymbolTable.Instance.ConvertOuterFieldReferences(ref line, className, isDeclaration);
											if (line.Length == 0)
											{
												return;
											}

											ConversionSymbolTable.Instance.ConvertQualifiedFieldReferences(ref line, className, isDeclaration);
											if (line.Length == 0)
											{
												return;
											}

											// Local variable references exist only in statements,
											// so field declarations skip this pass.
											if (lineType == StatementCategory.MethodLogic)
											{
												ConversionSymbolTable.Instance.ConvertLocalVariableReferences(ref line, className, isDeclaration);
												if (line.Length == 0)
												{
													return;
												}
											}

											// The outer-instance arguments and outer-this
											// replacement come before method and constructor call
											// conversion, which then sees the completed argument
											// lists.
											ConversionSymbolTable.Instance.AddOuterInstanceArguments(ref line, false);
											ConversionSymbolTable.Instance.ReplaceOuterThis(ref line, false);
											ConversionSymbolTable.Instance.ConvertClassMethodReferences(ref line, className, isDeclaration);
											ConversionSymbolTable.Instance.ConvertOuterMethodReferences(ref line, className, isDeclaration);
											ConversionSymbolTable.Instance.ConvertConstructorCalls(ref line, isDeclaration);
											ConversionSymbolTable.Instance.ConvertQualifiedMethodReferences(ref line, className, isDeclaration);
										}

										if (lineType == StatementCategory.MethodLogic || lineType == StatementCategory.FieldDeclaration)
										{
											HardCodedSolutions.ConvertUtilityMethods(ref line);
										}

										JavaTypeInfo.ApplyKnownReturnTypes(ref line, isDeclaration);
										HardCodedSolutions.ConvertHardCodedEntries(ref line);
										HardCodedSolutions.ConvertStringMethods(ref line);
										JavaConversion.ConvertMemberAccessOperators(ref line);
									}

									OtherReplacements.ConvertTypeName(ref line);
									if (lineType == StatementCategory.MethodLogic || lineType == StatementCategory.FieldDeclaration)
									{
										LineConversionHelper.ConvertArrayCreationInitializers(ref line);
										this.ConvertNewExpressions(ref line);
									}

									IdiomaticNaming.ConvertTypeNames(ref line);
									// The renames applied at the start are undone after the
									// type-based passes, which have used the renamed text by this
									// point.
									ConversionSymbolTable.Instance.RevertTypeRenames(ref line, this.TypeRenames);
									HardCodedSolutions.ConvertParseAndValueOf(ref line);
									HardCodedSolutions.ConvertStringClassMethods(ref line);

									if (lineType == StatementCategory.MethodLogic || lineType == StatementCategory.FieldDeclaration)
									{
										JavaConversion.ConvertThisIndexer(ref line);
										if (!isSubLine)
										{
											// The this-to-shared_from_this step knows whether the
											// line is inside a constructor. It runs only for
											// top-level lines.
											JavaConversion.ConvertThisToSharedFromThis(ref line, this.inConstructor);
										}
									}

									// Both "<?" and "< ?" count as a wildcard type argument, which
									// is recorded as a note but left in the text.
									if (StringHelper.IndexOfCode(line, "<?", 0, true) > -1 || StringHelper.IndexOfCode(line, "< ?", 0, true) > -1)
									{
										ConversionNotes.Add(ConversionIssue.WildcardGenerics);
									}

									if (!isSubLine)
									{
										JavaConversion.ConvertBaseReferences(ref line);
									}

									ConversionSymbolTable.Instance.QualifyPackageScopeNames(ref line);
								}
							}
						}
					}
				}

				// Lines with at most one non-space character, such as a lone '{' or '}', skip the
				// write-side passes but are still appended below.
				WriteLine: if (line.Trim().Length > 1)
				{
					if (StringHelper.StartsWithAt(line, 0, CommentHelper.MultiLineCommentStart, true, true))
					{
						if (StringHelper.StartsWithAt(line, 0, CommentHelper.MultiLineCommentStart + "static_assert", true, true))
						{
							// A comment-start line that begins with static_assert right after the
							// marker requires the type traits header.
							this.Includes.RequireTypeTraitsHeader();
						}
					}
					else
					{
						JavaConversion.ConvertArrays(ref line, lines, lineIndex);
						// A field keeps "= std::vector<int>(10)": a member can't be constructed with parentheses.
						if (lineType == StatementCategory.MethodLogic)
						{
							JavaConversion.RemoveRedundantContainerConstruction(ref line);
						}
						// With smart pointers, raw pointer types become shared pointers. Otherwise
						// HandleScopeExit writes cleanup code for return, throw, break and
						// continue before the line is appended.
						if (Options.CPlusOptions.UseSmartPointers)
						{
							JavaConversion.ConvertPointersToSharedPointers(ref line, this.Includes);
						}
						else
						{
							this.HandleScopeExit(line);
						}

						this.Includes.AddIncludesFor(line);
						bool isTypeHeader = lineType == StatementCategory.ClassHeader || lineType == StatementCategory.InterfaceHeader;
						// ProcessAccessModifier receives CurrentOutput, so any label it writes
						// lands before this line, which is appended only after it.
						JavaConversion.ProcessAccessModifier(ref line, MethodHelper.IsInterfaceType(lineType), isTypeHeader, false, false, false, this.CurrentOutput, ref this.currentAccessModifier);
						// A type's body starts without a label, as after a type's end: its first member writes one.
						if (isTypeHeader)
							this.currentAccessModifier = "";
					}
				}

				if (!isSubLine)
				{
					// Notes for the statement are written before the statement itself.
					ConversionNotes.CollectStatementResults(this.CurrentOutput);
				}

				// LambdaConverter.ExpandLambdas may write the line itself. Otherwise lines are joined with CRLF,
				// and the first line in an empty builder gets no leading break.
				if (!LambdaConverter.ExpandLambdas(ref line, this, splitHeaderAndSource))
				{
					if (this.CurrentOutput.Length == 0)
					{
						this.CurrentOutput.Append(line);
					}
					else
					{
						this.CurrentOutput.Append("\r\n" + line);
					}
				}

				// In split mode a method header becomes a declaration. For example, "void run()"
				// ends as "void run();" in the header, and the full definition is written to the
				// source builder below. A trailing comment follows the ';'.
				if (splitHeaderAndSource && isMethodHeader && !isSubLine)
				{
					this.CurrentOutput.Append(';');
				}

				if (trailingComment.Length > 0)
				{
					this.CurrentOutput.Append(" " + CommentHelper.MultiLineCommentStart + trailingComment);
				}

				if (openCaseBrace && this.OpenBlocks.Count > 0)
				{
					// ProcessCaseLine asked for an opening brace after a case label. It uses the
					// indent of the top block.
					this.CurrentOutput.Append("\r\n" + this.OpenBlocks.Peek().IndentString + "{");
				}

				if (openNamespaceBrace)
				{
					// The namespace brace goes to the header, and in split mode also to the source
					// builder, which got the namespace line from ConvertPackage.
					this.CurrentOutput.Append("\r\n{");
					if (splitHeaderAndSource)
					{
						sourceBuilder.Append("\r\n{");
					}
				}

				if (closeDoWhile && this.OpenBlocks.Count > 0)
				{
					// requireWaitingForClosingBrace is false, so the do-while block is popped
					// whatever its status. No '}' line closes it.
					this.PopBlock(lines, lineIndex, false, out _, out _, out _, out _, out restoreHeaderBuilder);

					// After the pop, Count + 1 equals the depth the popped block had. For example,
					// with three blocks open and the do-while on top, the pop leaves 2, and scope
					// level 3 is closed.
					ConversionSymbolTable.Instance.CloseLocalScope(this.OpenBlocks.Count + 1, this.CurrentOutput);
				}

				// When ConversionSettings.IsSnippetConversion is set and no further line follows, an open method or constructor
				// that is the only block left is closed here with '}'.
				if (lineType == StatementCategory.MethodLogic && !isSubLine && ConversionSettings.IsSnippetConversion && ExpressionHelper.NextNonCommentLine(lines, lineIndex + 1) == -1)
				{
					if (this.InMethodBody && this.OpenBlocks.Count == 1 && (this.OpenBlocks.Peek().State == BlockType.MethodBlock || this.OpenBlocks.Peek().State == BlockType.ConstructorBlock))
					{
						this.CurrentOutput.Append("\r\n}");
						this.EndMethod(lines, ref currentIndex);
					}
					else
					{
						// When the snippet ends without a lone method block, the converted
						// anonymous classes are still inserted after the last line.
						AnonymousInnerClassConverter.InsertConvertedClasses(lines, ref currentIndex);
					}
				}
			}
			catch (Exception ex)
			{
				// The exception text goes into the current builder in place of the line. For a
				// top-level line the split-mode definition still runs next.
				ConversionNotes.WriteException(this.CurrentOutput, isSubLine, ex);
			}

			if (splitHeaderAndSource && isMethodHeader && !isSubLine)
			{
				// The initializer list may name types, and it reaches the output only through the
				// source definition, so its includes are added here.
				this.Includes.AddIncludesFor(initializerList);
				this.WriteSourceDefinition(ref line, sourceBuilder, initializerList, templateDeclaration);
			}

			// WriteSourceDefinition switched CurrentOutput to the source builder. Closing a method sets
			// restoreHeaderBuilder, so the lines that follow go to the header again.
			if (splitHeaderAndSource && restoreHeaderBuilder && !isSubLine)
			{
				this.CurrentOutput = headerBuilder;
			}
		}

		public void CloseNamespace(bool splitHeaderAndSource, StringBuilder sourceBuilder)
		{
			// Without a package line nothing was opened, and nothing is written.
			if (!this.inNamespace)
			{
				return;
			}

			// inNamespace is not cleared here. ConvertPackage calls this before opening the next
			// namespace, so each package line closes the one before it.
			this.CurrentOutput.Append("\r\n}");
			if (splitHeaderAndSource)
			{
				sourceBuilder.Append("\r\n}");
			}
		}

		/// <summary>
		/// EndMethod runs when a method or constructor block closes, or when a snippet ends inside
		/// one. It resets the per-method fields, finishes scope handling at depth Count + 1, drops
		/// the method's type parameters and inserts converted anonymous classes at lineIndex.
		/// </summary>
		private void EndMethod(List<string> lines, ref int lineIndex)
		{
			this.InMethodBody = false;
			this.isStaticMember = false;
			this.hasOverrideAnnotation = false;
			this.returnType = null;
			this.inConstructor = false;
			ConversionLifecycle.Finish(this.CurrentOutput, this.OpenBlocks.Count + 1);
			EnclosingTypes.Instance.ClearMethodTypeParameters();
			AnonymousInnerClassConverter.InsertConvertedClasses(lines, ref lineIndex);
		}

		private void ConvertMethodHeader(ref string line, List<string> lines, int lineIndex, ref bool splitHeaderAndSource, bool splitByDefault, ref bool isMethodHeader, ref string templateDeclaration)
		{
			// Every method header starts a fresh method state. Static-ness comes from a whole-word
			// static, and the catch counter restarts at 0.
			this.InMethodBody = true;
			this.isStaticMember = StringHelper.IndexOfWord(line, Keywords.Static, 0, true) > -1;
			this.inConstructor = false;
			this.catchCounter = 0;

			bool isCloseMethod = false;
			// For a generated destructor's close(), each entry in FieldDeletions is compared with
			// the close calls already in the body. Only fields without a call get their delete
			// statement. For example, "delete reader;" is added unless the body already has
			// "reader.close();".
			if (JavaConversion.DestructorGenerated && line.Contains("void close()"))
			{
				isCloseMethod = true;
				if (JavaConversion.ShouldGenerateDestructor && EnclosingTypes.Instance.ClassDepth > 0)
				{
					int braceIndex = ExpressionHelper.NextNonCommentLine(lines, lineIndex + 1);
					if (braceIndex > -1 && StringHelper.StartsWithAt(lines[braceIndex], 0, '{', true))
					{
						string bodyIndent = StringHelper.GetLeadingWhitespace(line) + Indentation.IndentString;
						int insertIndex = braceIndex;

						IReadOnlyList<string> deleteStatements = ConversionSymbolTable.Instance.FieldDeletions;
						if (deleteStatements != null)
						{
							List<string> closeCalls = new List<string>();
							CodeBlockHelper.CollectInBlock(lines, "close", braceIndex + 1, false, false, closeCalls);

							for (int i = 0; i < closeCalls.Count; i++)
							{
								closeCalls[i] = closeCalls[i].Trim();
							}

							foreach (string deleteStatement in deleteStatements)
							{
								// The expected call is rebuilt from the delete text. "delete
								// reader;" loses "delete", its ';' and spaces, and then gets
								// ".close();", which gives "reader.close();".
								string closeCall = deleteStatement.Substring("delete".Length).TrimStart().TrimEnd(';', ' ') + ".close();";

								if (!closeCalls.Contains(closeCall))
								{
									// insertIndex moves forward before each insert, so the delete
									// lines appear right after '{' in the order FieldDeletions
									// lists them.
									insertIndex++;
									lines.Insert(insertIndex, bodyIndent + deleteStatement);
								}
							}
						}
					}
				}
			}

			// AppendDestructor is tried only while CurrentTypeFlagged is unset. If it returns false, FlagCurrentType still runs
			// through the second check.
			if (!EnclosingTypes.Instance.CurrentTypeFlagged && JavaConversion.AppendDestructor(this.CurrentOutput, ref this.currentAccessModifier, StringHelper.GetLeadingWhitespace(line)))
			{
				EnclosingTypes.Instance.FlagCurrentType();
			}

			// After these two checks the current type is flagged, whether or not AppendDestructor
			// wrote anything.
			if (!EnclosingTypes.Instance.CurrentTypeFlagged)
			{
				EnclosingTypes.Instance.FlagCurrentType();
			}

			// The method's own type parameters are registered before the header is converted, so
			// ConvertMethodHeader can tell them apart. EndMethod clears them.
			EnclosingTypes.Instance.SetMethodTypeParameters(line);
			bool isSynchronized;
			int methodFlags;
			ReturnTypeInfo returnTypeInfo;
			MethodSignatureConverter.ConvertMethodHeader(ref line, lines, lineIndex, EnclosingTypes.Instance.CurrentClassName(), false, false, this.CurrentOutput, true, out templateDeclaration, this.hasOverrideAnnotation, out isSynchronized, out methodFlags, false, out returnTypeInfo, EnclosingTypes.Instance.CurrentGenericParameters, this.Includes, isCloseMethod);

			if (Options.CPlusOptions.KeepTemplateMethodImplementationsWithinHeaderFiles)
			{
				// A template method keeps its body in the header by switching split mode off. Any
				// other method returns to splitByDefault. The ref value holds until a later header
				// or a method close changes it.
				if (templateDeclaration.Length > 0)
				{
					splitHeaderAndSource = false;
				}
				else if (Options.CPlusOptions.KeepTemplateClassImplementationsWithinHeaderFiles && EnclosingTypes.Instance.AnyEnclosingTypeIsTemplate)
				{
					splitHeaderAndSource = false;
				}
				else
				{
					splitHeaderAndSource = splitByDefault;
				}
			}

			string methodName = MethodHelper.GetMethodName(line);
			bool isMainWithArgs = false;

			// Only a single parameter already converted to array<std::wstring> qualifies. With the
			// option on, main takes std::vector<std::wstring> &args, and MainEntryPoint.RegisterMainClass is informed.
			if (this.isStaticMember && methodName == "main" && StringHelper.StartsWithAt(line, 0, "public static void main(", true, true))
			{
				int openParen = line.IndexOf('(');
				int closeParen = BracketHelper.FindClosingBracket(line, openParen);
				if (closeParen > -1)
				{
					string parameters = BracketHelper.GetBracketContents(line, openParen);
					if (parameters.Length > 0 && StringHelper.SplitTopLevel(parameters, ',', false).Count == 1 && StringExtensions.StartsWithOrdinal(parameters, "array<std::wstring>"))
					{
						isMainWithArgs = true;
						if (Options.CPlusOptions.MainArgsAsVector)
						{
							// argsName is taken from parameters by
							// GetQualifiedIdentifierBackwards. The text between the parentheses is
							// then replaced whole, so a single parameter "array<std::wstring>
							// args" becomes "std::vector<std::wstring> &args".
							string argsName = IdentifierHelper.GetQualifiedIdentifierBackwards(parameters, -1);
							string newParameters = "std::vector<std::wstring> &" + argsName;
							line = StringExtensions.ReplaceAt(line, openParen + 1, closeParen - openParen - 1, newParameters);
							MainEntryPoint.RegisterMainClass(true);
						}
					}
				}
			}

			// A main that takes arguments keeps its name. Any other method can be renamed to the
			// alias the symbol table recorded, and a non-default conflict kind is reported first.
			if (!isMainWithArgs && ConversionSymbolTable.Instance.TryGetCurrentMethodAlias(out string newName, out NameConflictKind renameKind))
			{
				if (renameKind != default(NameConflictKind))
				{
					ConversionSymbolTable.Instance.ReportNameConflict(methodName, renameKind);
				}

				line = StringHelper.ReplaceWord(line, methodName, newName, false, true);
				methodName = newName;
			}

			if (returnTypeInfo != null)
			{
				string typeText = returnTypeInfo.ArraySuffix, typeName = returnTypeInfo.TypeName, typeGenerics = returnTypeInfo.TypeArguments;
				// With vectors for arrays, the recorded return type is the vector form, which
				// matches what return values are converted against.
				if (Options.CPlusOptions.UseVectorsForArrays && typeText.Length > 0)
				{
					JavaConversion.ConvertArrayToVector(ref typeText, ref typeName, ref typeGenerics);
				}

				this.returnType = new IdentifierType(typeName, typeGenerics, typeText);
			}
			else
			{
				this.returnType = null;
			}

			bool isFinalizer;

			if (methodName == "finalize" && EnclosingTypes.Instance.CurrentClassName().Length > 0)
			{
				isFinalizer = true;

				// A finalize method loses a trailing " override" and gets a note.
				if (StringExtensions.EndsWithOrdinal(line, " override"))
				{
					line = line.Substring(0, line.Length - " override".Length);
				}

				ConversionNotes.Add(ConversionIssue.Finalizer);
			}
			else
			{
				isFinalizer = false;
			}

			if (this.isStaticMember)
			{
				// A static method drops final. Static methods get no virtual or override.
				line = StringHelper.ReplaceWord(line, Keywords.Final + " ", "", false, true);
			}
			else if (!isFinalizer && !line.Contains("public ~") && !line.Contains("virtual ~"))
			{
				this.AddVirtualOrOverride(ref line, methodName, false);
				CustomReplacementHelper.ApplyMemberReplacements(ref line, ref methodName, methodFlags, !this.isStaticMember);
			}

			isMethodHeader = true;
			// The value stored here is passed to JavaConversion for the lines later written to the source
			// builder.
			this.MethodIndent = StringHelper.GetLeadingWhitespace(line);

			if (isSynchronized)
			{
				// The lock lines go into lines after the method's '{' before the body is read, so
				// they are converted like ordinary body lines.
				this.ConvertSynchronizedMethod(lines, lineIndex);
			}

			var methodBlock = new BlockState(BlockType.MethodBlock, this, StringHelper.GetLeadingWhitespace(line));
			this.OpenBlocks.Push(methodBlock);
		}

		private void ConvertConstructorHeader(ref string line, List<string> lines, int lineIndex, ref bool splitHeaderAndSource, bool splitByDefault, ref bool isMethodHeader, ref string comment, ref string templateDeclaration, ref string initializerList)
		{
			this.InMethodBody = true;
			this.isStaticMember = StringHelper.IndexOfWord(line, Keywords.Static, 0, true) > -1;
			this.inConstructor = true;
			// A constructor has no return type, so return statements inside it are left
			// unconverted.
			this.returnType = null;
			this.catchCounter = 0;

			if (!EnclosingTypes.Instance.CurrentTypeFlagged && JavaConversion.AppendDestructor(this.CurrentOutput, ref this.currentAccessModifier, StringHelper.GetLeadingWhitespace(line)))
			{
				EnclosingTypes.Instance.FlagCurrentType();
			}

			if (!EnclosingTypes.Instance.CurrentTypeFlagged)
			{
				EnclosingTypes.Instance.FlagCurrentType();
			}

			EnclosingTypes.Instance.SetMethodTypeParameters(line);
			MethodSignatureConverter.ConvertMethodHeader(ref line, lines, lineIndex, EnclosingTypes.Instance.CurrentClassName(), false, false, this.CurrentOutput, true, out templateDeclaration, this.hasOverrideAnnotation, out bool _, out int _, true, out ReturnTypeInfo _, EnclosingTypes.Instance.CurrentGenericParameters, this.Includes, false);

			if (Options.CPlusOptions.KeepTemplateMethodImplementationsWithinHeaderFiles)
			{
				if (templateDeclaration.Length > 0)
				{
					splitHeaderAndSource = false;
				}
				else if (Options.CPlusOptions.KeepTemplateClassImplementationsWithinHeaderFiles && EnclosingTypes.Instance.AnyEnclosingTypeIsTemplate)
				{
					splitHeaderAndSource = false;
				}
				else
				{
					splitHeaderAndSource = splitByDefault;
				}
			}

			string constructorName = MethodHelper.GetMethodName(line);
			string baseInitializer = "";
			bool callsThis = false;

			// The class produced for static initializers skips renaming, chained-call handling,
			// outer-instance parameters and field initializer lists.
			if (EnclosingTypes.Instance.CurrentClassName() != JavaConversion.StaticConstructorClassName)
			{
				if (IdiomaticNaming.TryConvertTypeName(constructorName, out string newName))
				{
					line = StringHelper.ReplaceWord(line, constructorName, newName, false, true);
				}

				int braceIndex = ExpressionHelper.NextNonCommentLine(lines, lineIndex + 1);
				if (braceIndex > -1 && StringHelper.StartsWithAt(lines[braceIndex], 0, '{', true))
				{
					// Only instance constructors of nested non-static types get an outer instance.
					bool needsOuterInstance = !this.isStaticMember && EnclosingTypes.Instance.IsNestedNonStaticType;

					int firstStatementIndex = ExpressionHelper.NextNonCommentLine(lines, braceIndex + 1);
					int closingBraceIndex = CodeBlockHelper.FindBlockEnd(lines, braceIndex);

					if (closingBraceIndex > -1)
					{
						// The scan starts after the first statement. A this( or base( call found
						// later in the body gets a FlexibleConstructorBody note inserted before
						// it, and only the first such call is marked.
						for (int i = firstStatementIndex + 1; i < closingBraceIndex; i++)
						{
							if (StringHelper.StartsWithAt(lines[i], 0, "this(", true, true) || StringHelper.StartsWithAt(lines[i], 0, "base(", true, true))
							{
								ConversionNotes.Insert(lines, i, ConversionIssue.FlexibleConstructorBody);
								break;
							}
						}
					}

					string firstStatement = lines[firstStatementIndex].Trim();
					string bodyIndent;
					// For an empty body the first non-comment line is the closing brace, so
					// inserted lines take its indent plus one unit.
					if (firstStatement == "}")
					{
						bodyIndent = StringHelper.GetLeadingWhitespace(lines[firstStatementIndex]) + Indentation.IndentString;
					}
					else
					{
						bodyIndent = StringHelper.GetLeadingWhitespace(lines[firstStatementIndex]);
					}

					callsThis = StringExtensions.StartsWithOrdinal(firstStatement, "this(");
					bool callsBase = !callsThis && StringExtensions.StartsWithOrdinal(firstStatement, "base(");

					int insertIndex;
					if (callsThis || callsBase)
					{
						// Inserted statements follow the chained call's position, since that call
						// is replaced by ignore below.
						insertIndex = firstStatementIndex;

						bool hasLambda = StringHelper.IndexOfCode(firstStatement, "->", 0, true) > -1;
						bool hasAnonymousClass = !hasLambda && AnonymousInnerClassConverter.IsAnonymousClassStart(firstStatement, lines, firstStatementIndex, out _, out _, out _, out _, out _);
						// A lambda or anonymous class in the call cannot go into an initializer
						// list. The call stays in the body with this or base renamed, and the note
						// marks it.
						if (hasLambda || hasAnonymousClass)
						{
							comment = comment + ChainedConstructorCallNote;

							if (callsThis)
							{
								if (EnclosingTypes.Instance.CurrentClassName().Length > 0)
								{
									firstStatement = StringHelper.ReplaceWord(firstStatement, Keywords.ThisKeyword, EnclosingTypes.Instance.CurrentClassName(), false, true);
									lines[firstStatementIndex] = firstStatement;
								}
							}
							else if (callsBase && EnclosingTypes.Instance.ScopeFullName.Length > 0)
							{
								firstStatement = StringHelper.ReplaceWord(firstStatement, "base", EnclosingTypes.Instance.ScopeParentName, false, true);
								lines[firstStatementIndex] = firstStatement;
							}
						}
						else if (callsThis)
						{
							if (needsOuterInstance)
							{
								// The outer instance goes in as the first argument. "this();"
								// becomes "this(outerInstance);" and "this(5);" becomes
								// "this(outerInstance, 5);".
								int openParen = firstStatement.IndexOf('(');
								if (BracketHelper.GetBracketContents(firstStatement, openParen).Length == 0)
								{
									firstStatement = firstStatement.Insert(openParen + 1, "outerInstance");
								}
								else
								{
									firstStatement = firstStatement.Insert(openParen + 1, "outerInstance, ");
								}
							}

							if (EnclosingTypes.Instance.CurrentClassName().Length == 0)
							{
								ConversionNotes.Add(ConversionIssue.NoCurrentClassCanBeDetermined);
								if (comment.Length > 0)
								{
									comment = comment + " - " + firstStatement;
								}
								else
								{
									comment = firstStatement;
								}
							}
							else
							{
								// The call is converted on its own with this context, this is
								// renamed to the class, and any comment is moved to the trailing
								// comment. In class Foo, "this(5);" gives initializerList " :
								// Foo(5)".
								firstStatement = MainPass.Convert(firstStatement, true, this, false);
								firstStatement = StringHelper.ReplaceWord(firstStatement, Keywords.ThisKeyword, EnclosingTypes.Instance.CurrentClassName(), false, true);
								CommentHelper.Remove(ref firstStatement, out string statementComment);

								if (comment.Length > 0)
								{
									comment = comment + " - " + statementComment;
								}
								else
								{
									comment = statementComment;
								}

								initializerList = " : " + firstStatement.TrimEnd(';', ' ');
							}

							// The chained call lives on only in the initializer list or the
							// comment. Its source line is overwritten with the literal text
							// ignore.
							lines[firstStatementIndex] = "ignore";
						}
						else if (callsBase)
						{
							if (needsOuterInstance)
							{
								TypeReference outerInfo = ConversionSymbolTable.Instance.GetBaseType(EnclosingTypes.Instance.QualifiedClassName, EnclosingTypes.Instance.ClassTypeParameterCount);
								if (outerInfo != null)
								{
									int openParen = firstStatement.IndexOf('(');
									string arguments = firstStatement.Substring(openParen);

									if (!StringHelper.StartsWithAt(arguments, 1, "outerInstance", true, true))
									{
										// The base arguments are placed in a dummy new expression
										// so AddOuterInstanceArguments can treat them like a
										// constructor call. The text from its '(' on is then put
										// back after base.
										string newExpression = "x = new " + outerInfo.Name + outerInfo.TypeArguments + arguments;
										ConversionSymbolTable.Instance.AddOuterInstanceArguments(ref newExpression, false);
										int newExpressionParen = newExpression.IndexOf('(');

										if (newExpressionParen > -1)
										{
											firstStatement = StringHelper.GetLeadingWhitespace(firstStatement) + "base" + newExpression.Substring(newExpressionParen);
											lines[firstStatementIndex] = firstStatement;
										}
									}
								}
							}

							if (EnclosingTypes.Instance.ScopeFullName.Length == 0)
							{
								ConversionNotes.Add(ConversionIssue.NoBaseClassCanBeDetermined);
								firstStatement = StringHelper.ReplaceWord(firstStatement, "base", "super", false, true);
								if (comment.Length > 0)
								{
									comment = comment + " - " + firstStatement;
								}
								else
								{
									comment = firstStatement;
								}
							}
							else
							{
								firstStatement = MainPass.Convert(firstStatement, true, this, false);
								// The converted base call becomes a call to ScopeParentName in the
								// initializer list.
								firstStatement = StringHelper.ReplaceWord(firstStatement, "base", EnclosingTypes.Instance.ScopeParentName, false, true);
								CommentHelper.Remove(ref firstStatement, out string statementComment);

								if (comment.Length > 0)
								{
									comment = comment + " - " + statementComment;
								}
								else
								{
									comment = statementComment;
								}

								initializerList = " : " + firstStatement.TrimEnd(';', ' ');
							}

							lines[firstStatementIndex] = "ignore";
						}
					}
					else
					{
						if (needsOuterInstance)
						{
							TypeReference outerInfo = ConversionSymbolTable.Instance.GetBaseType(EnclosingTypes.Instance.QualifiedClassName, EnclosingTypes.Instance.ClassTypeParameterCount);
							if (outerInfo != null)
							{
								MiscellaneousStatements baseClassInfo = ConversionSymbolTable.Instance.FindDataTypeExact(outerInfo.Name);
								if (baseClassInfo != null && baseClassInfo.RequiresQualification)
								{
									// Without an explicit base call, a base class that requires
									// qualification still receives outer-instance arguments
									// through the initializer list.
									string baseArguments = LineConversionHelper.GetOuterInstanceArguments(outerInfo.SimpleName, EnclosingTypes.Instance.OuterClassPath);
									initializerList = " : " + outerInfo.SimpleName + "(" + baseArguments + ")";
								}
							}
						}

						insertIndex = braceIndex;
					}

					if (needsOuterInstance)
					{
						int openParen = line.IndexOf('(');
						string parameters = BracketHelper.GetBracketContents(line, openParen);
						if (StringExtensions.IndexOfOrdinal(parameters, "outerInstance") == -1)
						{
							string outerGenerics = EnclosingTypes.Instance.UsingList;
							string pointerKind = "*";
							string outerParameter;
							// The outer-instance parameter is a shared_ptr when the option applies
							// to '*'. Otherwise it is the outer type in the '*' form given by
							// JavaConversion.PointerSpacing.
							if (Options.CPlusOptions.UseSharedPtrFor(pointerKind))
							{
								// For OuterClassPath a.Outer the parameter becomes
								// "std::shared_ptr<a::Outer> outerInstance" when shared pointers
								// apply.
								outerParameter = "std::shared_ptr<" + EnclosingTypes.Instance.OuterClassPath.Replace(".", "::") + outerGenerics + "> outerInstance";
							}
							else
							{
								outerParameter = EnclosingTypes.Instance.OuterClassPath + outerGenerics + JavaConversion.PointerSpacing(pointerKind) + "outerInstance";
							}

							if (parameters.Length == 0)
							{
								line = line.Insert(openParen + 1, outerParameter);
							}
							else
							{
								line = line.Insert(openParen + 1, outerParameter + ", ");
							}

							insertIndex++;
							// The assignment is inserted after the chained call or the '{', and
							// then outerInstance is registered as a variable of the outer type.
							lines.Insert(insertIndex, StringHelper.GetLeadingWhitespace(line) + Indentation.IndentString + "this.outerInstance = outerInstance;");

							ConversionSymbolTable.Instance.AddVariable("outerInstance", EnclosingTypes.Instance.OuterClassPath, 0, false, outerGenerics, "", false, EnclosingTypes.Instance.OuterClassPath, false, false, false, false, false);
							MiscellaneousStatements classInfo = ConversionSymbolTable.Instance.CurrentDataType;

							if (classInfo != null)
							{
								if (classInfo.HasFieldDeclarations || classInfo.HasInitializers)
								{
									insertIndex++;

									// A blank line separates the assignment from the field
									// initialization that follows.
									lines.Insert(insertIndex, "");
								}
							}
						}
					}

					if (!this.isStaticMember)
					{
						MiscellaneousStatements constructorInfo = ConversionSymbolTable.Instance.CurrentDataType;
						if (constructorInfo != null)
						{
							// A this(...) chain skips the instance-field initialization call,
							// since the constructor it delegates to is converted with the same
							// rule and makes that call itself.
							if (!callsThis && constructorInfo.HasFieldDeclarations)
							{
								insertIndex++;
								lines.Insert(insertIndex, bodyIndent + Keywords.InitializeInstanceFieldsMethodName + "();");
							}

							if (constructorInfo.HasInitializers)
							{
								baseInitializer = constructorInfo.InitializersString;
							}
						}
					}
				}

				if (EnclosingTypes.Instance.ClassDepth > 0 && !this.isStaticMember)
				{
					// Marking the type as handled stops the class close from generating a default
					// constructor.
					EnclosingTypes.Instance.MarkCurrentTypeHandled();

					int closingIndex = CodeBlockHelper.FindBlockEnd(lines, lineIndex);
					if (closingIndex > -1 && !callsThis)
					{
						// Field initializers come from the body lines between the header and its
						// closing brace. A this(...) constructor gets none.
						JavaConversion.BuildInitializerList(ref line, lines, lineIndex + 1, closingIndex, out string fieldInitializers);
						if (fieldInitializers.Length > 0)
						{
							if (initializerList.Length > 0)
							{
								initializerList = initializerList + ", " + fieldInitializers;
							}
							else
							{
								initializerList = " : " + fieldInitializers;
							}
						}
					}
				}
			}

			if (this.isStaticMember)
			{
				line = StringHelper.ReplaceWord(line, Keywords.Final + " ", "", false, true);
			}

			isMethodHeader = true;
			this.MethodIndent = StringHelper.GetLeadingWhitespace(line);

			// The initializer list keeps this order: chained or base call, field initializers,
			// then InitializersString. For example " : Base(x), a(1), b(2)".
			if (baseInitializer.Length > 0 && !callsThis)
			{
				if (initializerList.Length > 0)
				{
					initializerList = initializerList + ", " + baseInitializer;
				}
				else
				{
					initializerList = " : " + baseInitializer;
				}
			}

			// Unsplit output puts the list on the header line. In split mode WriteSourceDefinition
			// appends it to the source definition instead.
			if (initializerList.Length > 0 && !splitHeaderAndSource)
			{
				line = line + initializerList;
			}

			var constructorBlock = new BlockState(BlockType.ConstructorBlock, this, StringHelper.GetLeadingWhitespace(line));
			this.OpenBlocks.Push(constructorBlock);
		}

		private void WriteSourceDefinition(ref string line, StringBuilder sourceBuilder, string initializerList, string templateDeclaration)
		{
			this.CurrentOutput = sourceBuilder;

			// The header's indentation is dropped. The definition gets only the namespace indent
			// when it is written.
			line = line.TrimStart();
			JavaConversion.RemoveMethodModifiers(ref line);
			string classQualifier = EnclosingTypes.Instance.QualifiedTypePrefix;
			if (line.StartsWith('~'))
			{
				// A destructor is qualified in front of its '~'. For a QualifiedTypePrefix of
				// Foo::, "~Foo()" becomes "Foo::~Foo()".
				line = classQualifier + line;
			}
			else
			{
				// Constructor names are not given the nested-type qualification that return types
				// get.
				if (!StringHelper.StartsWithAt(line, 0, EnclosingTypes.Instance.CurrentClassName() + "(", true, true))
				{
					JavaConversion.QualifyNestedTypeName(ref line);
				}

				int openParen = line.IndexOf('(');
				if (openParen > -1)
				{
					string methodName = IdentifierHelper.GetQualifiedIdentifierBackwards(line, openParen - 1);
					// The name before the first '(' is prefixed with the class qualifier. With
					// prefix Foo::, "void run()" becomes "void Foo::run()".
					line = StringHelper.ReplaceWord(line, methodName + "(", classQualifier + methodName + "(", false, true);

					if (initializerList.Length > 0)
					{
						JavaConversion.ConvertMemberAccessOperators(ref initializerList);
						line = line + initializerList;
					}
				}
			}

			// A blank line separates definitions. The class template line and the method template
			// line, when present, come before the definition.
			sourceBuilder.Append("\r\n");
			if (EnclosingTypes.Instance.CurrentTemplateDeclaration.Length > 0)
			{
				sourceBuilder.Append("\r\n" + EnclosingTypes.Instance.CurrentTemplateDeclaration);
			}

			if (templateDeclaration.Length > 0)
			{
				sourceBuilder.Append("\r\n" + templateDeclaration);
			}

			ConversionNotes.CollectStatementResults(sourceBuilder);
			sourceBuilder.Append("\r\n" + this.GetNamespaceIndent(this.inNamespace) + line);
		}

		private void ProcessBlockLine(ref string line, out bool isBlockLine, out bool stopProcessing, bool isSubLine, StringBuilder headerBuilder, StringBuilder sourceBuilder, List<string> lines, ref int lineIndex, ref int currentIndex, ref string trailingComment, out bool restoreHeaderBuilder, ref bool splitHeaderAndSource, bool splitByDefault)
		{
			stopProcessing = false;
			restoreHeaderBuilder = false;

			var blockLineType = MethodHelper.GetLineStartKind(line, this.inEnum);

			// None means the line starts no block keyword or brace, and ConvertLine classifies it
			// normally.
			if (blockLineType == LineStartKind.None)
			{
				isBlockLine = false;
				return;
			}

			isBlockLine = true;

			line = line.TrimEnd();

			if (blockLineType == LineStartKind.OpeningBrace)
			{
				BlockState currentBlock;
				if (this.OpenBlocks.Count > 0)
				{
					currentBlock = this.OpenBlocks.Peek();
				}
				else
				{
					// With no open block, a temporary UnknownBlock is used for the checks. It is
					// not pushed.
					currentBlock = new BlockState(BlockType.UnknownBlock, this, StringHelper.GetLeadingWhitespace(line));
				}

				// The '{' of a try-with-resources body was already written as part of
				// resourceCode, so the brace line is dropped and the block starts waiting for its
				// '}'.
				if (this.OpenBlocks.Count > 0 && currentBlock.Status != TypeParseState.WaitingForClosingBrace && currentBlock.State == BlockType.TryWithResourceManagementBlock)
				{
					currentBlock.WaitForClosingBrace();
					stopProcessing = true;
					return;
				}
				else if (this.OpenBlocks.Count == 0 || currentBlock.Status != default(TypeParseState))
				{
					// This brace opens no recorded block. If MethodHelper.IsInitializerBlock allows it, lines at
					// this position are rewritten and lineIndex steps back one. Otherwise the
					// brace becomes an UnknownBlock that waits for its '}'.
					if (MethodHelper.IsInitializerBlock(lines, lineIndex, this.InMethodBody || EnclosingTypes.Instance.CurrentClassKind == TypeKind.InterfaceType || this.inEnum))
					{
						if (EnclosingTypes.Instance.CurrentTypeIsAbstract)
						{
							// An abstract type unwraps the initializer block in place. Other types
							// move its lines out into a removed list. Both change lines at this
							// index.
							LineConversionHelper.UnwrapBlockAt(lines, lineIndex);
						}
						else
						{
							List<string> removedLines = new List<string>();
							LineConversionHelper.ExtractBlock(lines, lineIndex, removedLines);
						}

						lineIndex = lineIndex - 1;
						stopProcessing = true;
						return;
					}
					else
					{
						// The unrecognized brace is written normally. The UnknownBlock pushed here
						// pairs it with its '}'.
						this.OpenBlocks.Push(new BlockState(BlockType.UnknownBlock, TypeParseState.WaitingForClosingBrace, this, StringHelper.GetLeadingWhitespace(line)));
						return;
					}
				}
				else if (currentBlock.Status == default(TypeParseState))
				{
					// The brace opens the block that is on top, which now waits for its '}'. The
					// brace line is written through WriteLine.
					currentBlock.WaitForClosingBrace();
					return;
				}
			}
			else if (blockLineType == LineStartKind.ClosingBrace)
			{
				if (this.OpenBlocks.Count > 0)
				{
					// PopBlock removes the top block even when it returns null for a block that
					// was not waiting. A null closedBlock means no closing text is appended below.
					BlockState closedBlock = this.PopBlock(lines, lineIndex, true, out bool closedClass, out bool closedMethod, out bool closedEnum, out bool closedInterface, out restoreHeaderBuilder);

					// When a class closes without having been flagged, AppendDestructor may still
					// write a destructor one indent unit inside the class before its '}'.
					if (closedClass && !EnclosingTypes.Instance.CurrentTypeFlagged && JavaConversion.AppendDestructor(this.CurrentOutput, ref this.currentAccessModifier, StringHelper.GetLeadingWhitespace(line) + Indentation.IndentString))
					{
						EnclosingTypes.Instance.FlagCurrentType();
					}

					if (closedMethod)
					{
						this.EndMethod(lines, ref currentIndex);

						// After a method, split mode goes back to splitByDefault, or stays off
						// when template classes are kept in headers and an enclosing type is a
						// template.
						if (Options.CPlusOptions.KeepTemplateMethodImplementationsWithinHeaderFiles)
						{
							if (Options.CPlusOptions.KeepTemplateClassImplementationsWithinHeaderFiles && EnclosingTypes.Instance.AnyEnclosingTypeIsTemplate)
							{
								splitHeaderAndSource = false;
							}
							else
							{
								splitHeaderAndSource = splitByDefault;
							}
						}
					}
					else if (closedClass || closedEnum || closedInterface)
					{
						// A C++ type definition ends with "};", so the brace of a class, enum or
						// interface gets a ';'.
						line = line + ";";

						if (closedEnum)
						{
							if (closedBlock != null)
							{
								closedBlock.AppendOpeningBrace(line, lines, lineIndex, this.CurrentOutput, ref trailingComment);
							}

							this.inEnum = false;
							// An enum finishes here. The helper class is written to the header
							// builder and the rest of the closing steps are skipped.
							this.enumConverter.WriteEnumHelperClass(line, this, headerBuilder);
							stopProcessing = true;
							return;
						}
					}

					if (closedClass || closedInterface)
					{
						this.currentAccessModifier = "";
					}

					if (closedClass)
					{
						ConversionLifecycle.Prepare();

						// Name counts for anonymous classes are reset when an ordinary class
						// closes, not when a generated anonymous class does.
						if (StringExtensions.IndexOfOrdinal(EnclosingTypes.Instance.CurrentClassName(), "AnonymousInnerClass") == -1)
						{
							AnonymousInnerClassConverter.ResetNameCounts();
						}

						// With smart pointers, a class with a base that does not extend a standard
						// type gets a shared_from_this override. A snippet without statements
						// outside classes does not.
						if (Options.CPlusOptions.UseSmartPointers && EnclosingTypes.Instance.ScopeParentName.Length > 0 && !EnclosingTypes.Instance.CurrentTypeExtendsStdType)
						{
							if (!ConversionSettings.IsSnippetConversion || MainPass.HasStatementsOutsideClass)
							{
								this.Includes.RequireMemoryHeader();
								string baseClass = EnclosingTypes.Instance.ScopeParentName;
								OtherReplacements.ConvertTypeName(ref baseClass);
								JavaConversion.AppendSharedFromThisOverride(StringHelper.GetLeadingWhitespace(line), this.CurrentOutput, EnclosingTypes.Instance.CurrentClassName(), baseClass, lines, lineIndex);
							}
						}

						MiscellaneousStatements classInfo = ConversionSymbolTable.Instance.CurrentDataType;
						if (classInfo != null)
						{
							// Pending field declarations are written at the class close, into the
							// header builder and, in split mode, the source builder.
							classInfo.InsertFieldDeclarations(line, headerBuilder, sourceBuilder, splitHeaderAndSource, this.GetNamespaceIndent(this.inNamespace));

							if (!EnclosingTypes.Instance.CurrentTypeHandled)
							{
								// In this case a public no-argument constructor is generated. It
								// gets an initializer list when HasInitializers is set, and a call to the
								// instance initializer when HasFieldDeclarations is set.
								if (classInfo.HasFieldDeclarations || classInfo.HasInitializers)
								{
									var classIndent = StringHelper.GetLeadingWhitespace(line);

									// The generated constructor looks like "public:", then "Foo()
									// : <initializers>", and a body that calls the instance-field
									// initializer, all one indent unit inside the class.
									this.CurrentOutput.Append("\r\n\r\npublic:");
									this.CurrentOutput.Append("\r\n" + classIndent + Indentation.IndentString + EnclosingTypes.Instance.CurrentClassName() + "()");

									if (classInfo.HasInitializers)
									{
										this.CurrentOutput.Append(" : " + classInfo.InitializersString);
									}

									this.CurrentOutput.Append("\r\n" + classIndent + Indentation.IndentString + "{");

									if (classInfo.HasFieldDeclarations)
									{
										this.CurrentOutput.Append("\r\n" + classIndent + Indentation.IndentString + Indentation.IndentString + Keywords.InitializeInstanceFieldsMethodName + "();");
									}

									this.CurrentOutput.Append("\r\n" + classIndent + Indentation.IndentString + "}");
								}
							}
						}
					}

					if (!isSubLine)
					{
						ConversionNotes.CollectStatementResults(this.CurrentOutput);
					}

					// The pop left Count one lower, so Count + 1 is the depth of the block just
					// closed.
					ConversionSymbolTable.Instance.CloseLocalScope(this.OpenBlocks.Count + 1, this.CurrentOutput);

					if (closedBlock != null)
					{
						// ConvertLine stops after this branch, so this call on the closed block
						// gets the '}' line and the output builder.
						closedBlock.AppendOpeningBrace(line, lines, lineIndex, this.CurrentOutput, ref trailingComment);
					}

					if (closedClass || closedInterface)
					{
						// The enclosing-type stack is popped only after the closing text is
						// written, so the steps above still see the closing type as current.
						EnclosingTypes.Instance.PopClass();
					}

					if (closedClass && Options.CPlusOptions.KeepTemplateClassImplementationsWithinHeaderFiles)
					{
						if (EnclosingTypes.Instance.AnyEnclosingTypeIsTemplate)
						{
							splitHeaderAndSource = false;
						}
						else
						{
							splitHeaderAndSource = splitByDefault;
						}
					}

					if (splitHeaderAndSource && restoreHeaderBuilder && !isSubLine)
					{
						// After a method closes in split mode, later lines go to the header
						// builder again.
						this.CurrentOutput = headerBuilder;
					}

					stopProcessing = true;
					return;
				}
				else
				{
					// A '}' with no open block closes the scope at level 1 and is written through
					// WriteLine.
					ConversionSymbolTable.Instance.CloseLocalScope(this.OpenBlocks.Count + 1, this.CurrentOutput);
				}
			}
			else
			{
				if (this.OpenBlocks.Count > 0)
				{
					if (blockLineType == LineStartKind.Break)
					{
						BlockState innermostBlock = null;

						// ToArray returns the innermost block first. UnknownBlock entries pushed
						// for unrecognized braces are passed over, so a break is judged by the
						// nearest recognized block. When that block has IsSwitchOnString set, the break line
						// is not written.
						var blocks = this.OpenBlocks.ToArray();

						for (var i = 0; i < blocks.Length; i++)
						{
							if (blocks[i].State != BlockType.UnknownBlock)
							{
								innermostBlock = blocks[i];
								break;
							}
						}

						if (innermostBlock != null && innermostBlock.IsSwitchOnString)
						{
							stopProcessing = true;
							return;
						}
					}
				}

				if (blockLineType == LineStartKind.Else)
				{
					// An else, try or finally line pushes its block and returns without stopping.
					// ConvertLine then skips classification and writes the line through WriteLine.
					this.OpenBlocks.Push(new BlockState(BlockType.ElseBlock, this, StringHelper.GetLeadingWhitespace(line)));
					return;
				}
				else if (blockLineType == LineStartKind.Try)
				{
					this.InMethodBody = true;
					this.OpenBlocks.Push(new BlockState(BlockType.TryBlock, this, StringHelper.GetLeadingWhitespace(line)));
					return;
				}
				else if (blockLineType == LineStartKind.Finally)
				{
					this.OpenBlocks.Push(new BlockState(BlockType.FinallyBlock, this, StringHelper.GetLeadingWhitespace(line)));
					return;
				}
				else if (blockLineType == LineStartKind.Do)
				{
					this.InMethodBody = true;
					// The do body gets braces before its block is pushed, so its '}' pairs with
					// the DoWhileBlock.
					CodeBlockHelper.AddMissingBraces(lines, lineIndex);
					this.OpenBlocks.Push(new BlockState(BlockType.DoWhileBlock, this, StringHelper.GetLeadingWhitespace(line)));
				}
			}
		}

		private void ConvertInterfaceMember(ref string line, List<string> lines, int lineIndex, ref string templateDeclaration, out bool isAbstractMember)
		{
			isAbstractMember = false;

			StatementCategory memberType = MethodHelper.GetLineType(line, CodeBlockHelper.HasBlock(line, lines, lineIndex), "");

			// A nested type header inside an interface is left to the normal header handling.
			if (MethodHelper.IsTypeHeader(memberType))
			{
				return;
			}

			line = line.TrimEnd();

			if (memberType == StatementCategory.FieldDeclaration)
			{
				// An interface field becomes a constant. final is added first and static goes in
				// front of it, so "int X = 1;" becomes "static final int X = 1;".
				if (StringHelper.IndexOfWord(line, Keywords.Final, 0, true) == -1)
				{
					line = StringHelper.GetLeadingWhitespace(line) + Keywords.Final + " " + line.TrimStart();
				}

				if (StringHelper.IndexOfWord(line, Keywords.Static, 0, true) == -1)
				{
					line = StringHelper.GetLeadingWhitespace(line) + Keywords.Static + " " + line.TrimStart();
				}
			}
			else if (memberType == StatementCategory.StandardMethodHeader)
			{
				if (MethodHelper.GetAccessModifier(line).Length == 0)
				{
					// Interface methods with a body are public unless an access modifier is given.
					// A default method loses its default keyword.
					line = StringHelper.GetLeadingWhitespace(line) + Keywords.Public + " " + line.TrimStart();
				}

				if (MethodHelper.IsDefaultMethod(line, lines, lineIndex))
				{
					line = StringHelper.ReplaceWord(line, Keywords.Default + " ", "", false, true);
				}
			}
			else if (memberType == StatementCategory.MethodLogic)
			{
				// A method line without a body is a declaration. It ends in "= 0;", a pure virtual
				// function, and is prefixed with virtual unless a template declaration was produced.
				isAbstractMember = true;

				if (line.Contains(Keywords.Public))
				{
					line = StringHelper.ReplaceWord(line, Keywords.Public + " ", "", false, true);
				}

				if (line.Contains(Keywords.Abstract))
				{
					line = StringHelper.ReplaceWord(line, Keywords.Abstract + " ", "", false, true);
				}

				EnclosingTypes.Instance.SetMethodTypeParameters(line);
				// The method's type parameters are set only for the duration of this call, and the
				// override flag is used once.
				MethodSignatureConverter.ConvertMethodHeader(ref line, lines, lineIndex, "", false, true, this.CurrentOutput, false, out templateDeclaration, this.hasOverrideAnnotation, out bool _, out int _, false, out ReturnTypeInfo _, EnclosingTypes.Instance.CurrentGenericParameters, this.Includes, false);
				EnclosingTypes.Instance.ClearMethodTypeParameters();
				this.hasOverrideAnnotation = false;

				if (templateDeclaration.Length == 0)
				{
					// For example, "int size();" ends as "public virtual " followed by the
					// converted header and " = 0;". A template method omits virtual.
					line = StringHelper.GetLeadingWhitespace(line) + Keywords.Public + " " + Keywords.Virtual + " " + line.TrimStart().TrimEnd(';');
				}
				else
				{
					line = StringHelper.GetLeadingWhitespace(line) + Keywords.Public + " " + line.TrimStart().TrimEnd(';');
				}

				line = line + " = 0;";
			}
		}

		private void ConvertPackage(ref string line, bool splitHeaderAndSource, StringBuilder sourceBuilder, bool isSubLine, ref bool openNamespaceBrace, out bool isHandled)
		{
			isHandled = false;
			if (ConversionSettings.IsSnippetConversion)
			{
				// In a snippet, imports from before the package line are cleared.
				ImportManager.ClearImports();
			}

			string packageName = MethodHelper.GetPackageName(line);
			EnclosingTypes.Instance.SetNamespace(packageName);
			line = StringHelper.ReplaceWord(line, Keywords.Package, Keywords.NamespaceKeyword, false, true);
			line = line.TrimStart();

			if (!isSubLine)
			{
				this.CloseNamespace(splitHeaderAndSource, sourceBuilder);
			}

			this.inNamespace = true;

			// The package becomes a C++ namespace. "package a.b;" turns into the namespace keyword
			// followed by a::b, without the ';'.
			line = line.Replace(".", "::");
			line = line.TrimEnd(';', ' ');

			if (splitHeaderAndSource)
			{
				// The source builder gets its own namespace line. The '{' for both builders is
				// written by ConvertLine through openNamespaceBrace.
				sourceBuilder.Append("\r\n" + line);
			}

			openNamespaceBrace = true;
		}

		private void ConvertInterfaceHeader(ref string line, List<string> lines, int lineIndex)
		{
			this.currentAccessModifier = "";

			int sealedIndex = StringHelper.IndexOfWord(line, "sealed interface", 0, true);
			if (sealedIndex > -1)
			{
				ConversionNotes.Add(ConversionIssue.SealedInterface);

				// For example, "sealed interface Shape permits A, B" becomes "interface Shape",
				// and a note records the change.
				line = line.Remove(sealedIndex, "sealed ".Length);
				int permitsIndex = StringHelper.IndexOfWord(line, "permits", 0, true);
				if (permitsIndex > -1)
				{
					line = line.Substring(0, permitsIndex).TrimEnd();
				}
			}

			string interfaceName = MethodHelper.GetInterfaceName(line);

			string outerName = EnclosingTypes.Instance.QualifiedClassName;

			string fullName;
			if (outerName.Length > 0)
			{
				fullName = outerName + "." + interfaceName;
			}
			else
			{
				fullName = interfaceName;
			}

			bool convertedToFunction = false;
			if (Options.JavaToCSharpConversionOptions.FunctionalInterfacesToFunctionPointers && JavaTypeInfo.IsFunctionalInterface(fullName, out string _, out string functionReturnType, out string functionParameters))
			{
				int braceIndex = ExpressionHelper.NextNonCommentLine(lines, lineIndex + 1);

				if (braceIndex > -1 && lines[braceIndex].IndexOf('{') > -1 && StringHelper.StartsWithAt(lines[braceIndex], 0, '{', true) && CodeBlockHelper.FindBlockEnd(lines, braceIndex) > -1)
				{
					// A functional interface becomes an alias. The body is removed from lines, and
					// neither an InterfaceBlock nor an enclosing type is entered for it.
					CodeBlockHelper.RemoveBlockBody(lines, lineIndex);

					if (line.EndsWith('>'))
					{
						int genericStart = BracketHelper.FindOpeningBracket(line, line.Length - 1);
						if (genericStart > -1)
						{
							string templateLine = OtherReplacements.ConvertTypeParameters(line.Substring(genericStart), lines, lineIndex);
							this.CurrentOutput.Append("\r\n" + StringHelper.GetLeadingWhitespace(line) + templateLine);
						}
					}

					// For return type int and parameter int, this builds "using Name =
					// std::function<int(int)>;". An empty return type falls back to Keywords.Void.
					line = StringHelper.GetLeadingWhitespace(line) + Keywords.Using + " " + interfaceName + " = std::function<" + (functionReturnType.Length > 0 ? functionReturnType : Keywords.Void) + "(" + functionParameters + ")>;";
					convertedToFunction = true;
				}
			}

			// The qualified name is recorded for both the alias and the regular form.
			this.DeclaredTypeNames.Add((EnclosingTypes.Instance.QualifiedClassName.Length > 0 ? EnclosingTypes.Instance.QualifiedClassName + "." : "") + interfaceName);

			if (!convertedToFunction)
			{
				// Type parameters are read from the untouched source line, not from the rewritten
				// one.
				MethodHelper.ParseTypeParameters(lines[lineIndex], out var typeParameters, out var typeConstraints);

				// A type counts as top-level at depth 0, or in a snippet directly inside the
				// single wrapping interface.
				bool isTopLevel = EnclosingTypes.Instance.ClassDepth == 0 || (ConversionSettings.IsSnippetConversion && EnclosingTypes.Instance.ClassDepth == 1 && EnclosingTypes.Instance.CurrentClassKind == TypeKind.InterfaceType);

				JavaConversion.CheckIdentifierIsKeyword(interfaceName);

				string genericPart, baseInterfaces;
				TypeHeaderConverter.ConvertInterfaceHeader(ref line, isTopLevel, out genericPart, out baseInterfaces);

				EnclosingTypes.Instance.EnterType(interfaceName, typeParameters, typeConstraints, TypeKind.InterfaceType, "", false, false, false, Array.Empty<string>());

				if (genericPart.Length > 0)
				{
					string templateLine = OtherReplacements.ConvertTypeParameters(genericPart, lines, lineIndex);
					this.CurrentOutput.Append("\r\n" + StringHelper.GetLeadingWhitespace(line) + templateLine);
				}

				// The template line goes out before the interface block is pushed, so it comes
				// ahead of the header.
				this.OpenBlocks.Push(new BlockState(BlockType.InterfaceBlock, this, StringHelper.GetLeadingWhitespace(line)));

				if (baseInterfaces.Length > 0)
				{
					OtherReplacements.ConvertGenericArguments(ref baseInterfaces);
					line = line + " : " + baseInterfaces;
				}
			}

			// The idiomatic type name is applied last, after the base list has been added.
			if (IdiomaticNaming.TryConvertTypeName(interfaceName, out string newName))
			{
				line = StringHelper.ReplaceWord(line, interfaceName, newName, false, true);
			}
		}

		private void ConvertClassHeader(ref string line, List<string> lines, int lineIndex, bool splitByDefault, ref bool splitHeaderAndSource, ref string trailingComment)
		{
			ConversionLifecycle.Prepare();

			int nonSealedIndex = StringHelper.IndexOfWord(line, "non-sealed ", 0, true);
			if (nonSealedIndex > -1)
			{
				ConversionNotes.Add(ConversionIssue.NonSealedClass);
				// The non-sealed modifier is dropped with a note.
				line = line.Remove(nonSealedIndex, "non-sealed ".Length);
			}

			MethodHelper.ParseTypeParameters(lines[lineIndex], out var typeParameters, out var typeConstraints);

			this.currentAccessModifier = "";

			string className = MethodHelper.GetClassName(line);
			JavaConversion.CheckIdentifierIsKeyword(className);

			bool isTopLevel = EnclosingTypes.Instance.ClassDepth == 0 || (ConversionSettings.IsSnippetConversion && EnclosingTypes.Instance.ClassDepth == 1 && EnclosingTypes.Instance.CurrentClassKind == TypeKind.InterfaceType);

			List<string> interfaces = new List<string>();
			TypeHeaderConverter.ConvertClassHeader(ref line, isTopLevel, out string baseClass, out string genericPart, interfaces, out bool _, out bool isFinal, out bool _, out bool isStaticClass);

			string templateLine = "";
			if (genericPart.Length > 0)
			{
				templateLine = OtherReplacements.ConvertTypeParameters(genericPart, lines, lineIndex);
				if (templateLine.Length > 0)
				{
					// The template line is written ahead of the class line. A requires clause
					// without a base method needs the concepts header.
					this.CurrentOutput.Append("\r\n" + StringHelper.GetLeadingWhitespace(line) + templateLine);

					if (HardCodedSolutions.UndefinedRequiresMethodForBase(templateLine))
					{
						this.Includes.RequireConceptsHeader();
					}
				}

				// A template class keeps its members in the header when that option is set.
				// Otherwise the split follows the enclosing types.
				if (Options.CPlusOptions.KeepTemplateClassImplementationsWithinHeaderFiles)
				{
					splitHeaderAndSource = false;
				}
			}
			else if (Options.CPlusOptions.KeepTemplateClassImplementationsWithinHeaderFiles)
			{
				if (EnclosingTypes.Instance.AnyEnclosingTypeIsTemplate)
				{
					splitHeaderAndSource = false;
				}
				else
				{
					splitHeaderAndSource = splitByDefault;
				}
			}

			this.OpenBlocks.Push(new BlockState(BlockType.ClassBlock, this, StringHelper.GetLeadingWhitespace(line)));

			EnclosingTypes.Instance.EnterType(className, typeParameters, typeConstraints, TypeKind.ClassType, templateLine, isFinal, isStaticClass, className.Contains("AnonymousInnerClass"), interfaces);

			string baseName, baseGenerics;
			// A base such as "Base<T>" is split into the name Base and the generics <T>. Both are
			// recorded for the current type.
			ExpressionHelper.SplitGenericType(baseClass, out baseName, out baseGenerics);
			EnclosingTypes.Instance.SetBaseType(baseName, baseGenerics);

			EnclosingTypes.Instance.AddReturnType(baseName, TypeArgumentLogic.CountArguments(baseGenerics));

			EnclosingTypes.Instance.AddGenericReturnTypes(interfaces);

			if (baseClass.Length > 0 && EnclosingTypes.Instance.OuterClassPath == baseClass)
			{
				JavaConversion.MarkInnerClassExtendingOuter(ref trailingComment);
			}

			// Member replacements are loaded for the class, its base class and its interfaces, so
			// later header conversion can apply them.
			CustomReplacementHelper.LoadMemberReplacements(className, TypeArgumentLogic.FormatTypeArguments(typeParameters));

			if (baseClass.Length > 0)
			{
				CustomReplacementHelper.LoadMemberReplacements(baseName, baseGenerics);
			}

			if (interfaces != null)
			{
				CustomReplacementHelper.LoadMemberReplacements(interfaces);
			}

			if (!isTopLevel && !isStaticClass && className != JavaConversion.StaticConstructorClassName)
			{
				// A non-static nested class gets outer-instance members inserted into lines.
				this.AddOuterInstanceMembers(line, className, lines, lineIndex, baseClass);
			}

			this.DeclaredTypeNames.Add(EnclosingTypes.Instance.QualifiedClassName);

			if (isFinal)
			{
				// The final keyword is moved after the class name.
				line = line + " " + Keywords.Final;
			}

			// With base Base and interfaces I1 and I2, the result is " : Base, I1, I2". With no
			// base and Options.CPlusOptions.UseSmartPointers set, it is " : std::enable_shared_from_this<Foo>, I1,
			// I2".
			string inheritance = "";
			if (baseClass.Length > 0)
			{
				inheritance = inheritance + " : " + baseClass;
				if (Options.CPlusOptions.UseSmartPointers && EnclosingTypes.Instance.CurrentTypeExtendsStdType && (!ConversionSettings.IsSnippetConversion || MainPass.HasStatementsOutsideClass))
				{
					inheritance = inheritance + ", std::enable_shared_from_this<" + className + genericPart + ">";
					this.Includes.RequireMemoryHeader();
				}
			}
			else if (Options.CPlusOptions.UseSmartPointers)
			{
				if (!ConversionSettings.IsSnippetConversion || MainPass.HasStatementsOutsideClass)
				{
					inheritance = inheritance + " : std::enable_shared_from_this<" + className + genericPart + ">";
					this.Includes.RequireMemoryHeader();
				}
			}

			if (interfaces.Count > 0)
			{
				string interfaceList = "";
				foreach (string interfaceName in interfaces)
				{
					if (interfaceList.Length == 0)
					{
						interfaceList = interfaceName;
					}
					else
					{
						interfaceList = interfaceList + ", " + interfaceName;
					}
				}

				if (inheritance.Length > 0)
				{
					inheritance += ", ";
				}
				else
				{
					inheritance = " : ";
				}

				inheritance += interfaceList;
			}

			if (inheritance.Length > 0)
			{
				// The generic arguments in the base list are converted before the list is
				// attached.
				OtherReplacements.ConvertGenericArguments(ref inheritance);
				line = line + inheritance;
			}

			if (IdiomaticNaming.TryConvertTypeName(className, out string newName))
			{
				line = StringHelper.ReplaceWord(line, className, newName, false, true);
			}

			var classInfo = ConversionSymbolTable.Instance.CurrentDataType;
			if (classInfo != null && classInfo.ContainsNonParameterSynchronized)
			{
				int braceIndex = ExpressionHelper.NextNonCommentLine(lines, lineIndex + 1);
				if (braceIndex > -1 && StringHelper.StartsWithAt(lines[braceIndex], 0, '{', true) && JavaConversion.SingleClassGenericParameter.Length == 0)
				{
					// The lock field goes in after the class's '{'. The blank line is inserted
					// first at the same index, so it ends up below the field, and only when more
					// lines follow.
					if (ExpressionHelper.NextNonCommentLine(lines, braceIndex + 1) > -1)
					{
						lines.Insert(braceIndex + 1, "");
					}

					if (Options.CPlusOptions.SynchronizedToMutex)
					{
						lines.Insert(braceIndex + 1, StringHelper.GetLeadingWhitespace(line) + Indentation.IndentString + "private std::mutex lock_object;");
					}
				}
			}
		}

		private void ConvertNativeDeclaration(ref string line, List<string> lines, int lineIndex, ref string templateDeclaration)
		{
			line = line.TrimEnd(';', ' ');

			MethodSignatureConverter.ConvertMethodHeader(ref line, lines, lineIndex, "", false, false, this.CurrentOutput, false, out templateDeclaration, this.hasOverrideAnnotation, out bool _, out int _, false, out ReturnTypeInfo _, EnclosingTypes.Instance.CurrentGenericParameters, this.Includes, false);

			this.hasOverrideAnnotation = false;

			line = line + ";";

			// native is dropped and __declspec(dllimport) is put in front. The original Java line
			// is kept above it as an empty multi-line comment after the note.
			line = StringHelper.ReplaceWord(line, "native ", "", false, true);

			ConversionNotes.Write(this.CurrentOutput, ConversionIssue.JavaNativeDeclarationConvertedViaDeclspec);
			this.CurrentOutput.Append("\r\n" + CommentHelper.ReplaceWithEmptyMultiLineComment(ConversionSettings.CurrentSourceLine));
			line = StringHelper.GetLeadingWhitespace(line) + "__declspec(dllimport) " + line.TrimStart();
		}

		private void ConvertAbstractMethodDeclaration(ref string line, List<string> lines, int lineIndex, ref string templateDeclaration)
		{
			EnclosingTypes.Instance.SetMethodTypeParameters(line);

			MethodSignatureConverter.ConvertMethodHeader(ref line, lines, lineIndex, EnclosingTypes.Instance.CurrentClassName(), true, false, this.CurrentOutput, false, out templateDeclaration, this.hasOverrideAnnotation, out bool _, out int _, false, out ReturnTypeInfo _, EnclosingTypes.Instance.CurrentGenericParameters, this.Includes, false);

			string methodName = MethodHelper.GetMethodName(line);

			// isDeclarationOnly puts override before the ';' and never adds virtual.
			this.AddVirtualOrOverride(ref line, methodName, true);
			this.hasOverrideAnnotation = false;

			EnclosingTypes.Instance.ClearMethodTypeParameters();
			// A recorded alias replaces the name only where it is followed by '('.
			if (ConversionSymbolTable.Instance.TryGetCurrentMethodAlias(out string newName))
			{
				line = StringHelper.ReplaceWord(line, methodName + "(", newName + "(", false, true);
			}
		}

		private bool OverridesBaseMethod(string methodName)
		{
			// With no base members recorded, the method never counts as an override.
			IReadOnlyList<ClassesInterfacesAnd_Enums> baseMethods = EnclosingTypes.Instance.BaseTypeMembers;

			if (baseMethods != null && baseMethods.Count > 0)
			{
				int parameterCount;
				List<Identifier> parameterTypes;

				// Parameter types are read from ConversionSettings.CurrentStatement, the raw line stored at the start of
				// ConvertLine, not from the partly converted header.
				ConversionSymbolTable.Instance.ParseParameterList(ConversionSettings.CurrentStatement, out parameterCount, out int _, out bool _, out parameterTypes);

				foreach (ClassesInterfacesAnd_Enums baseMethod in baseMethods)
				{
					// A base method matches by name, parameter count and parameter types. Entries
					// with Signature.PostConversion set are skipped.
					if (!baseMethod.Signature.PostConversion && baseMethod.Signature.FullFind == methodName && baseMethod.Signature.ReplacementIndexInSource == parameterCount && ConversionSymbolTable.Instance.ParametersMatch(parameterTypes, baseMethod.Parameters))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Adds virtual or override depending on whether the method overrides a base method. For a full
		/// header, final is kept only on an override. isDeclarationOnly puts override before the ';'.
		/// </summary>
		private void AddVirtualOrOverride(ref string line, string methodName, bool isDeclarationOnly)
		{
			bool overridesBase = false;

			if (this.OverridesBaseMethod(methodName))
			{
				overridesBase = true;
			}

			if (!isDeclarationOnly && StringHelper.IndexOfWord(line, Keywords.Final, 0, true) > -1)
			{
				if (overridesBase)
				{
					if (!this.hasOverrideAnnotation)
					{
						// An override that is final keeps final and gains override unless the
						// annotation already supplied one. For example, "void f() final" becomes
						// "virtual void f() final override". Template methods get no virtual.
						line = line + " " + Keywords.Override;
					}

					if (EnclosingTypes.Instance.MethodTypeParameterCount == 0)
					{
						line = StringHelper.GetLeadingWhitespace(line) + Keywords.Virtual + " " + line.TrimStart();
					}
				}
				else
				{
					// A final method that overrides nothing loses " final".
					line = StringHelper.ReplaceWord(line, " " + Keywords.Final, "", false, true);
				}
			}
			else if (overridesBase)
			{
				if (!this.hasOverrideAnnotation)
				{
					if (isDeclarationOnly)
					{
						line = MethodSignatureConverter.AddOverrideSpecifier(line.TrimEnd(';') + ";");
					}
					else
					{
						line = line + " " + Keywords.Override;
					}
				}

				if (!isDeclarationOnly && EnclosingTypes.Instance.MethodTypeParameterCount == 0)
				{
					line = StringHelper.GetLeadingWhitespace(line) + Keywords.Virtual + " " + line.TrimStart();
				}
			}
			else if (!EnclosingTypes.Instance.CurrentTypeIsAbstract && !isDeclarationOnly && StringHelper.IndexOfWord(line, Keywords.Private, 0, true) == -1 && !EnclosingTypes.Instance.CurrentTypeIsInterface && EnclosingTypes.Instance.MethodTypeParameterCount == 0)
			{
				line = StringHelper.GetLeadingWhitespace(line) + Keywords.Virtual + " " + line.TrimStart();
			}
		}

		/// <summary>
		/// Passes return, throw, break and continue to WriteScopeExitCode with a block depth. Return and throw
		/// use every open block. Break and continue use only the blocks down to the nearest loop.
		/// </summary>
		private void HandleScopeExit(string line)
		{
			string statement = line.TrimStart().TrimEnd(';', ' ');

			if (statement == "return")
			{
				// A bare return passes every open block as the depth.
				ConversionSymbolTable.Instance.WriteScopeExitCode(this.OpenBlocks.Count, this.CurrentOutput, !MainPass.IsLambdaBodyPass, "", false);
				return;
			}
			else if (StringHelper.StartsWithAt(statement, 0, "return", false, true))
			{
				// For example, "return x;" passes the value x.
				string returnValue = statement.Substring("return".Length).TrimStart();
				ConversionSymbolTable.Instance.WriteScopeExitCode(this.OpenBlocks.Count, this.CurrentOutput, !MainPass.IsLambdaBodyPass, returnValue, false);
				return;
			}
			else if (statement == Keywords.Throw)
			{
				ConversionSymbolTable.Instance.WriteScopeExitCode(this.OpenBlocks.Count, this.CurrentOutput, !MainPass.IsLambdaBodyPass, "", false);
				return;
			}
			else if (StringHelper.StartsWithAt(statement, 0, Keywords.Throw, false, true))
			{
				string thrownValue = statement.Substring(Keywords.Throw.Length).TrimStart();
				ConversionSymbolTable.Instance.WriteScopeExitCode(this.OpenBlocks.Count, this.CurrentOutput, !MainPass.IsLambdaBodyPass, thrownValue, false);
				return;
			}
			else if (statement == Keywords.Break || statement == Keywords.Continue)
			{
				BlockState[] blocks = this.OpenBlocks.ToArray();
				for (int i = 0; i < blocks.Length; i++)
				{
					BlockState block = blocks[i];

					if (block.State == BlockType.DoWhileBlock || block.State == BlockType.ForBlock || block.State == BlockType.WhileBlock)
					{
						// With blocks [If, For, Method] from the top, the For is found at i = 1,
						// so loopDepth = 3 - 1 = 2, which is the for block's own depth.
						int loopDepth = this.OpenBlocks.Count - i;

						ConversionSymbolTable.Instance.WriteScopeExitCode(loopDepth, this.CurrentOutput, false, "", true);

						return;
					}
				}
			}
		}

		private void ConvertCondition(ref string line)
		{
			// Only the first parenthesized group is the condition. If it has no closing bracket,
			// the line is left as it is.
			int openParen = line.IndexOf('(');

			int closeParen = BracketHelper.FindClosingBracket(line, openParen);

			if (closeParen > -1)
			{
				string condition = BracketHelper.GetBracketContents(line, openParen, closeParen).Trim();
				// The parentheses are rewritten only when IdentifierType.AppendOptionalValue changed the condition.
				if (IdentifierType.AppendOptionalValue(ref condition, PrimitiveType.Boolean))
				{
					line = StringExtensions.ReplaceAt(line, openParen + 1, closeParen - openParen - 1, condition);
				}
			}
		}

		private string GetNamespaceIndent(bool inNamespace)
		{
			if (inNamespace)
			{
				// Inside a namespace, source definitions are indented one unit.
				return Indentation.IndentString;
			}

			return "";
		}

		private void ConvertAssert(ref string line)
		{
			int colonIndex = StringHelper.IndexOfCode(line, ':', 0);

			if (colonIndex == -1)
			{
				// Without a colon, "assert x > 0;" becomes "assert(x > 0);".
				string condition = line.TrimStart().Substring("assert".Length).Trim().TrimEnd(';');
				line = StringHelper.GetLeadingWhitespace(line) + "assert(" + condition + ");";
			}
			else
			{
				int conditionStart = StringExtensions.IndexOfOrdinal(line, "assert") + "assert".Length;

				string condition = line.Substring(conditionStart, colonIndex - conditionStart).Trim();
				string message = line.Substring(colonIndex + 1).Trim().TrimEnd(';');

				// With a colon, "assert x > 0 : msg;" becomes "assert((x > 0, msg));".
				line = StringHelper.GetLeadingWhitespace(line) + "assert((" + condition + ", " + message + "));";
			}
		}

		private void ConvertMethodReferences(ref string line, out bool isUnsupported)
		{
			isUnsupported = false;

			int position = -1;
			// The search restarts at position + 1 after each edit. Every "::" in the line is
			// visited, including the ones this loop replaces with '.' or removes.
			while ((position = StringHelper.IndexOfText(line, "::", position + 1, true)) > -1)
			{
				if (AppCore.CancellationRequested)
				{
					return;
				}

				int nameStart = position + "::".Length;

				string memberName = IdentifierHelper.GetQualifiedIdentifierForwards(line, nameStart);
				if (memberName.Length > 0)
				{
					if (memberName == Keywords.NewKeyword)
					{
						// A constructor reference such as Foo::new is recorded as unsupported.
						ConversionNotes.Add(ConversionIssue.MethodReferenceConstructorSyntax);
						isUnsupported = true;
					}
					else
					{
						if (position > 0)
						{
							// A "::" after a generic argument list is left alone.
							if (StringHelper.PreviousNonSpaceChar(line, position - 1) == '>')
							{
								continue;
							}
						}

						string qualifier = IdentifierHelper.GetQualifiedIdentifierBackwards(line, position - 1);
						if (qualifier.Length > 0 && qualifier != Keywords.ThisKeyword)
						{
							// std:: qualifiers are kept as C++ scope resolution.
							if (qualifier == "std")
							{
								continue;
							}

							if (ConversionSymbolTable.Instance.IsDataType(qualifier, out MiscellaneousStatements typeInfo))
							{
								IReadOnlyList<string> methodNames = ConversionSymbolTable.Instance.GetInstanceMethodNames(typeInfo.TypeName);

								// A reference to an instance method on a known type is recorded as
								// unsupported and left unchanged.
								if (methodNames != null && methodNames.Contains(memberName))
								{
									ConversionNotes.Add(ConversionIssue.MethodReferenceArbitraryObjectSyntax);
									isUnsupported = true;
									continue;
								}
							}

							// In other cases "obj::run" becomes "obj.run". With no qualifier, or
							// the Keywords.ThisKeyword one, the "::" is removed.
							line = StringExtensions.ReplaceAt(line, position, "::".Length, ".");
						}
						else
						{
							line = line.Remove(position, "::".Length);
						}
					}
				}
			}
		}

		private void CheckCasePattern(ref string line)
		{
			// This only adds notes. The line is never rewritten.
			int caseIndex = StringExtensions.IndexOfOrdinal(line, Keywords.Case, 0);

			string caseLabel = line.Substring(caseIndex + Keywords.Case.Length).TrimStart().TrimEnd(':', ' ');

			if (caseLabel.IndexOf(' ') > -1)
			{
				string typeName = ExpressionHelper.GetRightOperand(caseLabel, -1, OperatorPrecedence.None);

				// A label ending in ')', a when guard, or a type followed by a name marks a
				// pattern case. For example, "case String s:" gives the label "String s" and a
				// note.
				if (typeName.EndsWith(')'))
				{
					ConversionNotes.Add(ConversionIssue.CasePatternVariable);

					return;
				}
				else if (StringHelper.IndexOfWord(line, "when", 0, true) > -1)
				{
					ConversionNotes.Add(ConversionIssue.CasePatternVariable);

					return;
				}
				else if (ExpressionHelper.IsJavaVariableDeclaration(caseLabel + ";") && typeName.Length > 0 && caseLabel.Substring(typeName.Length).TrimStart().Length > 0)
				{
					ConversionNotes.Add(ConversionIssue.CasePatternVariable);
					return;
				}
			}
		}

		private void ConvertSynchronizedMethod(List<string> lines, int lineIndex)
		{
			string lockTarget;
			// A static method locks on its class. Without a class name the target reads "<missing
			// class>.class".
			if (this.isStaticMember)
			{
				string className = EnclosingTypes.Instance.CurrentClassName();

				if (className.Length == 0)
				{
					lockTarget = "<missing class>.class";
				}
				else
				{
					lockTarget = className + ".class";
				}
			}
			else if (Options.CPlusOptions.SynchronizedToMutex)
			{
				string lockField = JavaConversion.SingleClassGenericParameter;

				if (lockField.Length > 0)
				{
					lockTarget = lockField;
				}
				else
				{
					lockTarget = "lock_object";
				}
			}
			else
			{
				lockTarget = "this";
			}

			int braceIndex = ExpressionHelper.NextNonCommentLine(lines, lineIndex + 1);

			if (braceIndex > -1)
			{
				if (Options.CPlusOptions.SynchronizedToMutex)
				{
					// With the mutex option, a scoped lock line is inserted right after the
					// method's '{'.
					lines.Insert(braceIndex + 1, StringHelper.CurrentIndentation + Indentation.IndentString + "std::scoped_lock<std::mutex> lock(" + lockTarget + ");");
				}
				else
				{
					int closingBraceIndex = CodeBlockHelper.FindBlockEnd(lines, braceIndex);

					if (closingBraceIndex > -1)
					{
						for (int i = braceIndex + 1; i < closingBraceIndex; i++)
						{
							// The body is shifted one unit deeper and wrapped in a
							// synchronized(...) block. ConvertLine later turns that block into a
							// LockBlock with a note.
							lines[i] = Indentation.IndentString + lines[i];
						}

						string bodyIndent = StringHelper.CurrentIndentation + Indentation.IndentString;

						// The closing brace is inserted first, because inserting at braceIndex + 1
						// would shift closingBraceIndex. The '{' and the synchronized line are
						// then both inserted at braceIndex + 1, so the synchronized line ends up
						// first.
						lines.Insert(closingBraceIndex, bodyIndent + "}");
						lines.Insert(braceIndex + 1, bodyIndent + "{");
						lines.Insert(braceIndex + 1, bodyIndent + "synchronized(" + lockTarget + ")");
					}
				}
			}
		}

		private void ConvertUnsignedRightShift(ref string line)
		{
			int position = -1;
			while ((position = StringHelper.IndexOfCode(line, ">>>", position + 1, true)) > -1)
			{
				if (AppCore.CancellationRequested)
				{
					return;
				}

				// A ">>>" that closes a generic argument list is skipped.
				if (BracketHelper.FindOpeningAngleBracket(line, position + 2) > -1)
				{
					continue;
				}

				string leftOperand = ExpressionHelper.GetLeftOperand(line, position, OperatorPrecedence.None).Trim();
				string operandType = TypeLookup.GetExpressionTypeName(leftOperand, false);

				int leftStart = StringExtensions.LastIndexOfOrdinal(line, leftOperand, position);

				string castType, unsignedOperand;
				// The signed type to cast back to follows the left operand's type. short and
				// DorbevoCoreTempLong have their own pairs, and any other type uses the int pair.
				switch (operandType)
				{
					case "short":

						castType = "static_cast<short>";
						unsignedOperand = "static_cast<DorbevoCoreTempUnsignedShort>(" + leftOperand + ")";

						break;
					case "DorbevoCoreTempLong":

						castType = "static_cast<DorbevoCoreTempLong>";
						unsignedOperand = "static_cast<DorbevoCoreTempUnsignedLong>(" + leftOperand + ")";

						break;
					default:

						castType = "static_cast<int>";
						unsignedOperand = "static_cast<DorbevoCoreTempUnsignedInt>(" + leftOperand + ")";

						break;
				}

				string rightOperand = ExpressionHelper.GetRightOperand(line, position + 2, OperatorPrecedence.None);

				if (rightOperand.Length > 0)
				{
					int rightEnd = StringExtensions.IndexOfOrdinal(line, rightOperand, position + 2) + rightOperand.Length;

					// The edits go from right to left: ')' after the right operand, one '>'
					// removed, then the cast opened before the left operand. Each edit leaves the
					// earlier positions valid. For int x, "x >>> 2" becomes
					// "static_cast<int>(static_cast<DorbevoCoreTempUnsignedInt>(x) >> 2)".
					line = line.Insert(rightEnd, ")");
					line = line.Remove(position, 1);

					line = StringExtensions.ReplaceAt(line, leftStart, leftOperand.Length, castType + "(" + unsignedOperand);
				}
			}
		}

		private void ConvertForLoop(ref string line, List<string> lines, int lineIndex)
		{
			StatementHelpers.SplitForStatement(line, out string initializer, out string _, out string _);

			StatementHelpers.SplitVariableDeclaration(initializer, out string variableName, out string declaredType);

			// Only an initializer that declares a variable not already known as a local is
			// rewritten.
			if (declaredType.Length > 0 && !(ConversionSymbolTable.Instance.IsLocalVariable(variableName)))
			{
				ExpressionHelper.SplitTypeName(declaredType, out string typeName, out string generics, out string arrayRank);

				string cppType, declaration;
				bool isVar;
				// A var type is inferred from the initializer when TypeLookup can tell it.
				// Otherwise it stays auto.
				if (typeName == "var")
				{
					isVar = true;
					int equalsIndex = initializer.IndexOf('=');
					if (equalsIndex > -1)
					{
						if (TypeLookup.TryGetExpressionType(initializer.Substring(equalsIndex + 1).Trim(), out string inferredType, out string inferredGenerics, out string inferredRank, false, true))
						{
							typeName = inferredType;

							cppType = JavaToCPlusTypes.ConvertTypeName(typeName);
							generics = inferredGenerics;
							arrayRank = inferredRank;
						}
						else
						{
							cppType = "auto";
						}
					}
					else
					{
						cppType = "auto";
					}
				}
				else
				{
					isVar = false;
					cppType = JavaToCPlusTypes.ConvertTypeName(typeName);

					if (JavaTypeInfo.IsIterator(typeName))
					{
						int equalsIndex = initializer.IndexOf('=');

						if (equalsIndex > -1)
						{
							string initialValue = initializer.Substring(equalsIndex + 1).TrimStart();
							HardCodedSolutions.ConvertIteratorDeclarationType(ref cppType, ref generics, initialValue);
						}
					}
				}

				// The loop variable is registered at the depth the ForBlock gets when ConvertLine
				// pushes it after this call.
				ConversionSymbolTable.Instance.AddVariable(variableName, cppType, this.OpenBlocks.Count + 1, false, generics, "", false, typeName, false, false, false, false, false);

				if (isVar)
				{
					declaration = "auto ";
				}
				else
				{
					string pointerKind = JavaConversion.PointerSuffix(cppType, false);

					if (Options.CPlusOptions.UseSharedPtrFor(pointerKind))
					{
						declaration = "std::shared_ptr<" + cppType.Replace(".", "::") + generics + "> ";
					}
					else
					{
						declaration = cppType + generics + JavaConversion.PointerSpacing(pointerKind);
					}
				}

				// The declared Java type and the space after it are replaced by auto, a shared_ptr
				// type, or the C++ type with its pointer spacing.
				line = StringHelper.ReplaceWord(line, declaredType + " ", declaration, false, true);
			}

			IteratorLoopConverter.ConvertIteratorForLoop(ref line, lines, lineIndex, false);
		}

		private void ConvertForEachLoop(ref string line, List<string> lines, int lineIndex)
		{
			line = StringHelper.ReplaceWord(line, Keywords.Final + " ", "", false, true);

			// The search starts at the for keyword and passes over "::" pairs. In "for (a::B x :
			// list)" the first ':' is followed by another ':', so the scan goes on and stops at
			// the separator.
			int colonIndex = StringHelper.IndexOfCode(line, Keywords.For, 0, true);
			while ((colonIndex = StringHelper.IndexOfCode(line, ':', colonIndex + 1)) > -1)
			{
				if (line[colonIndex + 1] != ':')
				{
					break;
				}

				colonIndex++;
			}

			int openParen = line.IndexOf('(');

			int declarationStart = openParen + 1;

			string declaration = line.Substring(declarationStart, colonIndex - declarationStart).Trim();

			// A record pattern ends in ')'. Such a loop gets a note and is left unchanged.
			if (declaration.EndsWith(')'))
			{
				ConversionNotes.Add(ConversionIssue.ForLoopPatternVariable);
				return;
			}

			string variableName;
			bool hasTypeSuffix;

			string elementType, elementArrayRank;
			List<string> variableNames;
			bool canUseVar;

			string elementGenerics, typeSuffix;
			string javaElementType;
			bool isImplicitlyTyped;

			if (ArrayHandling.ParseDeclaration(declaration, false, out string _, out elementType, out elementArrayRank, out variableNames, out canUseVar, out List<string> _, out elementGenerics, out typeSuffix, out bool _, out bool _, out List<string> _, out bool _, out javaElementType, out isImplicitlyTyped))
			{
				variableName = variableNames[0];
				hasTypeSuffix = typeSuffix.Length > 0;
			}
			else
			{
				variableName = "";
				hasTypeSuffix = false;
			}

			int closeParen = BracketHelper.FindClosingBracket(line, openParen);

			if (closeParen == -1)
			{
				return;
			}

			string collection = line.Substring(colonIndex + 1, closeParen - (colonIndex + 1)).Trim();

			bool useAuto = false;

			// var loops, and Object elements when KeepObjectLocalType is off, are written with
			// auto.
			if (isImplicitlyTyped)
			{
				useAuto = true;
			}
			else if (canUseVar && elementArrayRank.Length == 0 && TypeLookup.GetPrimitiveType(elementType) == PrimitiveType.Object && !Options.CPlusOptions.KeepObjectLocalType)
			{
				elementType = "var";
				useAuto = true;
			}

			string pointerKind = "";
			if (hasTypeSuffix)
			{
				pointerKind = "*";
				line = StringHelper.ReplaceWord(line, elementType + " " + typeSuffix, elementType + typeSuffix, false, true);
			}
			else if (isImplicitlyTyped && (useAuto || elementType == "var"))
			{
				pointerKind = "";
			}
			else
			{
				pointerKind = JavaConversion.PointerSuffix(elementType, false);
			}

			string foundType, foundGenerics, foundRank;
			string collectionType = "";
			string collectionGenerics = "";
			bool iteratesKeys = false;
			bool iteratesValues = false;

			// For keySet, values and entrySet the loop runs over the map itself. For var loops,
			// the element type is taken from the first generic argument for keys and from the
			// second for values.
			if (StringExtensions.EndsWithOrdinal(collection, ".keySet()"))
			{
				string mapExpression = collection.Substring(0, collection.Length - ".keySet()".Length);

				if (TypeLookup.TryGetExpressionType(mapExpression, out foundType, out foundGenerics, out foundRank, false, true))
				{
					collectionType = foundType;
					collectionGenerics = foundGenerics;
					collection = mapExpression;
					iteratesKeys = true;

					if (isImplicitlyTyped && foundGenerics.Length > 0)
					{
						javaElementType = TypeArgumentLogic.GetTypeArgument(foundGenerics, 0);
						elementType = JavaToCPlusTypes.ConvertTypeName(javaElementType);
					}
				}
			}
			else if (StringExtensions.EndsWithOrdinal(collection, ".values()"))
			{
				string mapExpression = collection.Substring(0, collection.Length - ".values()".Length);

				if (TypeLookup.TryGetExpressionType(mapExpression, out foundType, out foundGenerics, out foundRank, false, true))
				{
					collectionType = foundType;
					collectionGenerics = foundGenerics;
					collection = mapExpression;
					iteratesValues = true;

					if (isImplicitlyTyped && foundGenerics.Length > 0)
					{
						javaElementType = TypeArgumentLogic.GetTypeArgument(foundGenerics, 1);
						elementType = JavaToCPlusTypes.ConvertTypeName(javaElementType);
					}
				}
			}
			else if (StringExtensions.EndsWithOrdinal(collection, ".entrySet()"))
			{
				string mapExpression = collection.Substring(0, collection.Length - ".entrySet()".Length);

				if (TypeLookup.TryGetExpressionType(mapExpression, out foundType, out foundGenerics, out foundRank, false, true))
				{
					collectionType = foundType;
					collectionGenerics = foundGenerics;
					collection = mapExpression;

					if (isImplicitlyTyped)
					{
						javaElementType = "java.util.Map.Entry";
						elementType = "java.util.Map.Entry";
					}
				}
			}

			if (collectionType.Length == 0)
			{
				if (TypeLookup.TryGetExpressionType(collection, out foundType, out foundGenerics, out foundRank, false, true))
				{
					collectionType = foundType;
					collectionGenerics = foundGenerics;

					if (isImplicitlyTyped)
					{
						// For a var loop, the element type comes from the array type, from char
						// for a string, from the argument of an Iterable, or else from indexing
						// the collection.
						if (foundRank.Length > 0)
						{
							javaElementType = foundType;
							elementType = JavaToCPlusTypes.ConvertTypeName(javaElementType);
							elementGenerics = foundGenerics;
						}
						else if (foundGenerics.Length == 0 && TypeLookup.GetPrimitiveType(collectionType) == PrimitiveType.String)
						{
							javaElementType = "char";
							elementType = JavaToCPlusTypes.ConvertTypeName(javaElementType);
						}
						else
						{
							if (TypeLookup.TryGetExpressionType(collection, out collectionType, out collectionGenerics, out _, false, true))
							{
								if (collectionGenerics.Length > 0 && (collectionType == "Iterable" || collectionType == "java.lang.Iterable"))
								{
									ExpressionHelper.SplitTypeName(TypeArgumentLogic.StripBrackets(collectionGenerics), out foundType, out foundGenerics, out foundRank);
									javaElementType = foundType;
									elementType = JavaToCPlusTypes.ConvertTypeName(javaElementType);
									typeSuffix = foundGenerics;
									elementArrayRank = foundRank;
								}
								else if (TypeLookup.TryGetExpressionType(collection + "[0]", out foundType, out foundGenerics, out foundRank, false, true))
								{
									javaElementType = foundType;
									elementType = JavaToCPlusTypes.ConvertTypeName(javaElementType);
									elementGenerics = foundGenerics;
									elementArrayRank = foundRank;
								}
							}
						}
					}
				}
				else
				{
					collectionType = "unknown";
				}
			}

			string dereference = "";
			if (!Options.CPlusOptions.UseSmartPointers)
			{
				// In raw-pointer mode, a collection whose root variable is held by pointer is
				// dereferenced, giving for example "for (auto x : *items)".
				string rootName = IdentifierHelper.GetIdentifierForwards(collection, 0);
				if (rootName.Length > 0)
				{
					Local_ variableInfo = ConversionSymbolTable.Instance.FindVariable(rootName);
					if (variableInfo != null && variableInfo.Type.RequiresPointer)
					{
						dereference = "*";
					}
				}
			}

			// The loop variable is registered at the depth the ForBlock gets, together with
			// whether it walks keys or values.
			ConversionSymbolTable.Instance.AddVariable(variableName, elementType, this.OpenBlocks.Count + 1, false, elementGenerics, elementArrayRank, false, javaElementType, true, iteratesKeys, iteratesValues, false, false);

			string iteratorType = collectionType + collectionGenerics + "::const_iterator";

			string iteratorLoop = StringHelper.GetLeadingWhitespace(line) + Keywords.For + " (" + iteratorType + " " + variableName + " = " + collection + ".begin(); " + variableName + " != " + collection + ".end(); ++" + variableName + ")";
			IteratorLoopConverter.ConvertIteratorForLoop(ref iteratorLoop, lines, lineIndex, true);

			if (collectionType == "unknown")
			{
				if (Options.CPlusOptions.UseSharedPtrFor(pointerKind))
				{
					line = StringHelper.GetLeadingWhitespace(line) + Keywords.For + " (std::shared_ptr<" + elementType.Replace(".", "::") + typeSuffix + "> " + variableName + " : " + collection + ")";
				}
				else
				{
					if (useAuto)
					{
						line = StringHelper.GetLeadingWhitespace(line) + Keywords.For + " (auto " + variableName + " : " + dereference + collection + ")";
					}
					else
					{
						string elementDeclaration = elementType + typeSuffix + elementArrayRank + JavaConversion.PointerSpacing(pointerKind);
						line = StringHelper.GetLeadingWhitespace(line) + Keywords.For + " (" + elementDeclaration + variableName + " : " + dereference + collection + ")";
					}
				}
			}
			else
			{
				// A collection with a known type always gets an auto loop. For example, "for
				// (String s : names)" becomes "for (auto s : names)".
				line = StringHelper.GetLeadingWhitespace(line) + Keywords.For + " (auto " + variableName + " : " + dereference + collection + ")";
			}
		}

		private void ConvertGenericCreations(ref string line)
		{
			// A line without '.' has no member access on a new expression, and nothing is done.
			if (line.IndexOf('.') == -1)
			{
				return;
			}

			int position = -1;
			while ((position = StringHelper.IndexOfWord(line, Keywords.NewKeyword, position + 1, true)) > -1)
			{
				if (AppCore.CancellationRequested)
				{
					return;
				}

				int afterKeyword = position + Keywords.NewKeyword.Length;
				if (afterKeyword == line.Length)
				{
					continue;
				}

				char nextChar = StringHelper.NextNonSpaceChar(line, afterKeyword);
				switch (nextChar)
				{
					// "new(" and "new =" are not creations of a named type.
					case '(':

						continue;
					case '=':

						continue;
				}

				string typeName = IdentifierHelper.GetQualifiedIdentifierForwards(line, afterKeyword + 1);
				if (typeName.Length == 0)
				{
					continue;
				}

				int firstParen = line.IndexOf('(', position);
				if (firstParen == -1)
				{
					continue;
				}

				int typeEnd = StringExtensions.IndexOfOrdinal(line, typeName, afterKeyword + 1) + typeName.Length;

				string typeArguments;
				int argumentsStart;
				char charAfterType = StringHelper.NextNonSpaceChar(line, typeEnd);

				if (charAfterType == '<')
				{
					int genericStart = line.IndexOf('<', typeEnd);
					int genericEnd = BracketHelper.FindClosingAngleBracket(line, genericStart);
					if (StringHelper.NextNonSpaceChar(line, genericEnd + 1) != '(')
					{
						continue;
					}

					argumentsStart = line.IndexOf('(', genericEnd + 1);

					typeArguments = line.Substring(genericStart, 1 + genericEnd - genericStart);
				}
				else
				{
					if (charAfterType != '(')
					{
						continue;
					}

					argumentsStart = firstParen;
					typeArguments = "";
				}

				// Only creations for which ParenthesizeMemberAccess reports success are handed to
				// ConvertUsage, with the positions it returns.
				if (!ExpressionHelper.ParenthesizeMemberAccess(ref line, ref position, ref argumentsStart, out int expressionStart, out int argumentsEnd))
				{
					continue;
				}

				string cppType = JavaToCPlusTypes.ConvertTypeName(typeName);
				Copyright_LorriVik.Type creation = new Copyright_LorriVik.Type(typeName, cppType, typeArguments, "", false, false, false, false, false);

				int expressionEnd = argumentsEnd + 1;
				Copyright_LorriVik.Type.ConvertUsage(creation, ref line, ref expressionStart, ref expressionEnd);
			}
		}

		private void ConvertEnumMethods(ref string line)
		{
			int valuesIndex = -1;
			while ((valuesIndex = StringHelper.IndexOfCode(line, "values()", valuesIndex + 1, true)) > -1)
			{
				if (AppCore.CancellationRequested)
				{
					return;
				}

				// Only values() that follows a qualifier is considered. The qualifier must be a
				// known enum type.
				if (IdentifierHelper.IsPrecededByScopeResolution(line, valuesIndex))
				{
					string enumName = ReferenceFinder.GetReferenceQualifier(line, valuesIndex);

					if (ConversionSymbolTable.Instance.IsEnumType(enumName))
					{
						int nameStart = StringExtensions.LastIndexOfOrdinal(line, enumName, valuesIndex);
						int closeParen = line.IndexOf(')', valuesIndex);
						// The text from the enum name through the ')' of values() is replaced by
						// the helper class call.
						line = StringExtensions.ReplaceAt(line, nameStart, 1 + closeParen - nameStart, HelperClasses.EnumHelperClassName(enumName) + "::values()");
					}
				}
			}

			int valueOfIndex = -1;
			while ((valueOfIndex = StringHelper.IndexOfCode(line, "valueOf(", valueOfIndex + 1, true)) > -1)
			{
				if (IdentifierHelper.IsPrecededByScopeResolution(line, valueOfIndex))
				{
					int openParen = line.IndexOf('(', valueOfIndex);
					int closeParen = BracketHelper.FindClosingBracket(line, openParen);

					if (closeParen > -1)
					{
						string argument = BracketHelper.GetBracketContents(line, openParen, closeParen);

						// Only valueOf with exactly one top-level argument is rewritten, to the
						// helper's enumFromString(argument).
						if (argument.Length > 0 && StringHelper.SplitTopLevel(argument, ',', false).Count == 1)
						{
							string enumName = ReferenceFinder.GetReferenceQualifier(line, valueOfIndex);

							if (ConversionSymbolTable.Instance.IsEnumType(enumName))
							{
								int nameStart = StringExtensions.LastIndexOfOrdinal(line, enumName, valueOfIndex);
								line = StringExtensions.ReplaceAt(line, nameStart, 1 + closeParen - nameStart, HelperClasses.EnumHelperClassName(enumName) + "::enumFromString(" + argument + ")");
							}
						}
					}
				}
			}
		}

		private void ConvertTryWithResources(string line, List<string> lines, int lineIndex, out string resourceCode, out bool wrapInTry)
		{
			resourceCode = "";
			wrapInTry = true;

			int openParen = line.IndexOf('(');

			if (openParen == -1)
			{
				return;
			}

			int braceIndex, closingBraceIndex;
			bool hasCatch, hasFinally;

			MethodHelper.FindTryBlock(lines, lineIndex, out braceIndex, out int _, out closingBraceIndex, out hasCatch, out hasFinally);

			string indent = StringHelper.GetLeadingWhitespace(line);

			ConversionNotes.Add(ConversionIssue.TryWithResourcesBlockReplaced);
			// Without catch or finally, the try's own '{' line becomes ignore, and the '{' at the
			// start of resourceCode takes its place.
			if (hasCatch || hasFinally)
			{
				wrapInTry = true;
			}
			else
			{
				wrapInTry = false;
				lines[braceIndex] = "ignore";
			}

			resourceCode = "\r\n" + indent + "{";

			var resources = StringHelper.SplitTopLevel(BracketHelper.GetBracketContents(line, openParen), ';', false);

			for (var i = 0; i < resources.Count; i++)
			{
				string resource = resources[i].Trim();

				string resourceName = "";
				string firstWord = IdentifierHelper.GetQualifiedIdentifierForwards(resource, 0);

				// A resource that is only a name declares nothing, and it is recorded as an alias.
				if (resource == firstWord)
				{
					//It's not really a declaration statement but rather just a single resource to close.
					resourceName = firstWord;
				}
				else
				{
					// An assignment "x = expr" is converted as an ordinary statement.
					if (StringExtensions.StartsWithOrdinal(StringExtensions.RemoveSpaces(resource), firstWord + "="))
					{
						resourceName = firstWord;
						JavaConversion.AddUsingAlias(resourceName);

						IReadOnlyList<string> convertedLines = StringHelper.SplitLines(MainPass.Convert(indent + resource + ";", true, null, false));

						foreach (string convertedLine in convertedLines)
						{
							resourceCode = resourceCode + "\r\n" + Indentation.IndentString + convertedLine;
						}
					}
					else
					{
						string resourceDeclaration;

						if (StringHelper.StartsWithAt(resource, 0, Keywords.NewKeyword, false, true))
						{
							// An anonymous "new Foo()" resource is given
							// Keywords.GeneratedResourceName as its variable.
							firstWord = IdentifierHelper.GetQualifiedIdentifierForwards(resource.Substring(Keywords.NewKeyword.Length), 0);
							resourceName = Keywords.GeneratedResourceName;
							resourceDeclaration = indent + firstWord + " " + resourceName + " = " + resource + ";";
						}
						else
						{
							resourceName = IdentifierHelper.GetIdentifierForwards(resource.Substring(firstWord.Length), 0);
							resourceDeclaration = indent + resource + ";";
						}

						JavaConversion.AddUsingAlias(resourceName);

						IReadOnlyList<string> convertedLines = StringHelper.SplitLines(MainPass.Convert(resourceDeclaration, true, this, false));
						foreach (string convertedLine in convertedLines)
						{
							resourceCode = resourceCode + "\r\n" + Indentation.IndentString + convertedLine;
						}
					}
				}
			}

			if (wrapInTry)
			{
				// With catch or finally, resourceCode ends with try. A '}' is inserted after the
				// try's closing brace and the whole try is shifted one unit deeper inside the new
				// braces.
				resourceCode = resourceCode + "\r\n" + indent + Indentation.IndentString + Keywords.Try;

				lines.Insert(closingBraceIndex + 1, indent + "}");

				for (var i = lineIndex; i <= closingBraceIndex; i++)
				{
					string indentedLine = Indentation.IndentString + lines[i];
					lines[i] = indentedLine;
				}
			}
		}

		private void ConvertCatch(ref string line)
		{
			int openParen = line.IndexOf('(');

			if (openParen > -1)
			{
				string parameter = BracketHelper.GetBracketContents(line, openParen);

				//Handle multi-catch (Java 7).
				if (parameter.IndexOf('|') > -1)
				{
					ConversionNotes.Add(ConversionIssue.MultiCatch);
				}
				else
				{
					//Eliminate "final" from a catch parameter (Java 7).
					if (StringExtensions.StartsWithOrdinal(parameter, Keywords.Final + " "))
					{
						parameter = parameter.Substring(Keywords.Final.Length + 1);

						line = StringHelper.ReplaceWord(line, "(final ", "(", false, true);
						ConversionNotes.Add(ConversionIssue.FinalCatchParameter);
					}

					int spaceIndex = parameter.IndexOf(' ');

					if (spaceIndex == -1)
					{
						//Substitute the catch exception object name if it's missing.
						this.catchCounter++;
						string typeName;
						string generics;
						string arrayRank;
						ExpressionHelper.SplitTypeName(parameter, out typeName, out generics, out arrayRank);

						string cppType = JavaToCPlusTypes.ConvertTypeName(typeName);

						string newParameter = Keywords.Const + " " + cppType + generics + arrayRank + JavaConversion.PointerSpacing("&") + "e" + this.catchCounter.ToString();

						line = StringExtensions.ReplaceAt(line, openParen + 1, parameter.Length, newParameter);
						Exceptions.AddIfSystemOrCustomException(ref line, cppType, this.Includes, "");
					}
					else
					{
						string typeText = parameter.Substring(0, spaceIndex);

						string typeName, generics, arrayRank;
						ExpressionHelper.SplitTypeName(typeText, out typeName, out generics, out arrayRank);

						string cppType = JavaToCPlusTypes.ConvertTypeName(typeName);

						string newType = Keywords.Const + " " + cppType + generics + arrayRank + JavaConversion.PointerSpacing("&");
						string exceptionName = parameter.Substring(spaceIndex + 1);

						// "catch (IOException e)" becomes a catch by const reference of the
						// converted type, and e is registered as a variable at the CatchBlock's
						// depth.
						line = StringHelper.ReplaceWord(line, typeText + " " + exceptionName, newType + exceptionName, false, true);

						Exceptions.AddIfSystemOrCustomException(ref line, cppType, this.Includes, "");
						ConversionSymbolTable.Instance.AddVariable(exceptionName, cppType, this.OpenBlocks.Count + 1, false, generics, arrayRank, false, typeName, false, false, false, false, false);
					}
				}
			}

			// Every '.' in the catch line becomes '::', qualified type names included.
			line = line.Replace(".", "::");
		}

		private void ConvertImport(ref string line, bool splitHeaderAndSource, StringBuilder sourceBuilder, string fileName, out bool skipLine)
		{
			skipLine = false;

			bool suppressOriginal = false;
			if (StringHelper.IndexOfWord(line, Keywords.Static, 0, true) > -1)
			{
				//It's a static import, so write a comment to denote it.
				if (this.typeMappings.ProcessStaticImport(line))
				{
					skipLine = true;
					return;
				}
				else if (Options.ConversionOptions.IsIgnoredImport(line))
				{
					skipLine = true;
					return;
				}
				else
				{
					string namespaceName;
					// A static import of a type registered in an unknown namespace writes a using
					// namespace directive. The import is then commented out with a note.
					if (ImportManager.TryRegisterType(IdentifierHelper.GetQualifiedIdentifierBackwards(line.TrimEnd(';', '.', '*'), -1), out namespaceName) && namespaceName.Length > 0 && !ImportManager.IsKnownPackage(namespaceName))
					{
						string usingDirective = StringHelper.GetLeadingWhitespace(line) + "using namespace " + namespaceName.Replace(".", "::") + ";";
						this.CurrentOutput.Append("\r\n" + usingDirective);
						if (splitHeaderAndSource)
						{
							sourceBuilder.Append("\r\n" + usingDirective);
						}

						ImportManager.AddImport(namespaceName);
					}

					ConversionNotes.Add(ConversionIssue.ImportStaticCannotBeConverted);

					line = CommentHelper.ReplaceWithEmptyMultiLineComment(line);
				}
			}
			else
			{
				if (line.Contains(".*"))
				{
					// "import a.b.*;" becomes "using namespace a::b;". AddImport runs before the
					// ignore check, so an ignored package is still recorded.
					line = StringHelper.ReplaceWord(line, ".*", "", false, true);
					string packageName = IdentifierHelper.GetQualifiedIdentifierBackwards(line.TrimEnd(';'), -1);

					if (ImportManager.IsKnownPackage(packageName))
					{
						skipLine = true;
						return;
					}

					ImportManager.AddImport(packageName, out bool alreadyImported);

					if (Options.ConversionOptions.IsIgnoredImport(line))
					{
						skipLine = true;
						return;
					}
					else
					{
						if (alreadyImported)
						{
							skipLine = true;
							return;
						}

						// Each package is written once. Repeats and packages that ImportManager.IsKnownPackage or the
						// option reject are dropped.
						line = StringHelper.ReplaceWord(line, "import", Keywords.Using + " " + Keywords.NamespaceKeyword, false, true);
					}
				}
				else
				{
					if (line.IndexOf('.') > -1)
					{
						// An import that RecordImportRenames maps produces no line.
						MethodHelper.RecordImportRenames(line, this.TypeRenames, this.QualifiedTypeRenames, out bool isMapped);
						if (isMapped)
						{
							skipLine = true;
							return;
						}

						string qualifiedName;
						int typeParameterCount;
						string alias;

						if (splitHeaderAndSource)
						{
							string importedName = IdentifierHelper.GetQualifiedIdentifierBackwards(line.TrimEnd(';', ' '), -1);

							// In split mode, an import that IsImportUsed reports unused for this
							// file is not written to the header.
							if (!ConversionSymbolTable.Instance.IsImportUsed(importedName, fileName))
							{
								suppressOriginal = true;
							}
						}

						qualifiedName = IdentifierHelper.GetQualifiedIdentifierBackwards(line.TrimEnd(';'), -1);

						CodeMap.CollectTypeMapIncludes(line, splitHeaderAndSource, this.CurrentOutput == sourceBuilder, this.DeclaredTypeNames, false);

						typeParameterCount = 0;
						CodeMap.AddHeaderReferencedType(qualifiedName, typeParameterCount);
						alias = ExpressionHelper.GetSimpleTypeName(qualifiedName);

						// A single-type import becomes an alias, as in "import a.b.Foo;" turning
						// into "using <alias> = a::b::Foo;". The alias comes from ExpressionHelper.GetSimpleTypeName.
						line = StringHelper.GetLeadingWhitespace(line) + Keywords.Using + " " + alias + " = " + qualifiedName.Replace(".", "::") + ";";
					}

					// An import without '.' becomes a plain using line, for example "import Foo;"
					// becomes "using Foo;".
					line = StringHelper.ReplaceWord(line, "import", Keywords.Using, false, true);
				}

				line = line.Replace(".", "::");
			}

			if (splitHeaderAndSource)
			{
				// In split mode every import that gets this far also goes to the source builder.
				sourceBuilder.Append("\r\n" + line);
			}

			// In split mode the import still goes to the source builder. The header copy is
			// dropped when IsImportUsed returns false.
			if (suppressOriginal)
			{
				skipLine = true;
			}
		}

		private void ParenthesizeCasts(ref string line)
		{
			if (line.IndexOf('(') == -1)
			{
				return;
			}

			if (line.IndexOf('<') == -1)
			{
				return;
			}

			int position = -1;

			int staticCastIndex = -1;
			int dynamicCastIndex = -1;
			// Because of the ||, dynamic_cast is searched only when no static_cast is left after
			// position.
			while ((staticCastIndex = StringHelper.IndexOfCode(line, "static_cast<", position + 1, true)) > -1 || (dynamicCastIndex = StringHelper.IndexOfCode(line, "dynamic_cast<", position + 1, true)) > -1)
			{
				if (AppCore.CancellationRequested)
				{
					return;
				}

				if (staticCastIndex > -1)
				{
					position = staticCastIndex;
				}
				else if (dynamicCastIndex > -1)
				{
					position = dynamicCastIndex;
				}
				else
				{
					break;
				}

				if (position > 0)
				{
					// A cast already preceded by '(' is left alone.
					if (StringHelper.PreviousNonSpaceChar(line, position - 1) == '(')
					{
						continue;
					}
				}

				int genericStart = line.IndexOf('<', position);
				int genericEnd = BracketHelper.FindClosingAngleBracket(line, genericStart);

				if (genericEnd > -1)
				{
					if (StringHelper.NextNonSpaceChar(line, genericEnd + 1) == '(')
					{
						int argumentStart = line.IndexOf('(', genericEnd + 1);

						int argumentEnd = BracketHelper.FindClosingBracket(line, argumentStart);

						if (argumentEnd > -1)
						{
							int afterCast = argumentEnd + 1;
							if (afterCast < line.Length)
							{
								if (StringHelper.NextNonSpaceChar(line, afterCast) == '.' || StringHelper.StartsWithAt(line, afterCast, "->", false, true))
								{
									// A cast followed by member access is wrapped.
									// "static_cast<Foo*>(x)->bar()" becomes
									// "(static_cast<Foo*>(x))->bar()". position then moves onto
									// the cast, which the next search finds again and skips, since
									// '(' now precedes it.
									line = line.Insert(afterCast, ")");
									line = line.Insert(position, "(");
									position++;
								}
							}
						}
					}
				}
			}

			position = -1;

			while ((staticCastIndex = StringHelper.IndexOfCode(line, "(static_cast<", position + 1, true)) > -1 || (dynamicCastIndex = StringHelper.IndexOfCode(line, "(dynamic_cast<", position + 1, true)) > -1)
			{
				if (AppCore.CancellationRequested)
				{
					return;
				}

				if (staticCastIndex > -1)
				{
					position = staticCastIndex;
				}
				else if (dynamicCastIndex > -1)
				{
					position = dynamicCastIndex;
				}
				else
				{
					break;
				}

				//Replace "(static_cast<type_name>(expression)).method()" with "static_cast<type_name>(expression).method()"
				//Replace "(static_cast<type_name>(expression)).field" with "static_cast<type_name>(expression).field"

				int closeIndex = BracketHelper.FindClosingBracket(line, position);

				if (closeIndex == -1)
				{
					break;
				}

				int afterCast = closeIndex + 1;
				bool isMemberAccess = StringHelper.NextNonSpaceChar(line, afterCast) == '.';

				// A "->" after the wrapped cast becomes '.', so both forms go through
				// Copyright_LorriVik.Type.ConvertUsage.
				if (!isMemberAccess && StringHelper.StartsWithAt(line, afterCast, "->", false, true))
				{
					line = StringExtensions.ReplaceAt(line, afterCast, "->".Length, ".");
					isMemberAccess = true;
				}

				if (isMemberAccess)
				{
					int genericStart = line.IndexOf('<', position);
					string castType = BracketHelper.GetBracketContents(line, genericStart);
					// Pointer and reference marks are stripped from the cast type before it is
					// split and converted.
					castType = castType.TrimEnd('*', '&', ' ');

					if (castType.Length == 0)
					{
						break;
					}

					string typeName;
					string generics;
					string arrayRank;
					ExpressionHelper.SplitTypeName(castType, out typeName, out generics, out arrayRank);

					string cppType = JavaToCPlusTypes.ConvertTypeName(typeName);

					Copyright_LorriVik.Type castInfo = new Copyright_LorriVik.Type(typeName, cppType, generics, arrayRank, false, false, false, false, false);

					Copyright_LorriVik.Type.ConvertUsage(castInfo, ref line, ref position, ref afterCast);
				}
			}
		}

		private void ConvertNewExpressions(ref string line)
		{
			int position = -1;
			while ((position = StringHelper.IndexOfWord(line, Keywords.NewKeyword + " ", position + 1, true)) > -1)
			{
				if (AppCore.CancellationRequested)
				{
					return;
				}

				int typeStart = position + Keywords.NewKeyword.Length + 1;

				string typeName = IdentifierHelper.GetQualifiedIdentifierForwards(line.Substring(typeStart), 0);
				if (typeName.Length == 0)
				{
					continue;
				}

				int parenIndex = StringHelper.IndexOfCode(line, '(', position);
				int bracketIndex = StringHelper.IndexOfCode(line, '[', position);

				// A '[' before the first '(' means an array creation.
				if (bracketIndex > -1 && (parenIndex == -1 || bracketIndex < parenIndex))
				{
					//It's a newly initialized full array.

					string pointerKind = JavaConversion.PointerSuffix(typeName, false);

					int bracketsEnd = BracketHelper.FindClosingSquareBracket(line, bracketIndex);

					int initializerStart;
					if (StringHelper.NextNonSpaceChar(line, bracketsEnd + 1) == '{')
					{
						initializerStart = StringHelper.IndexOfCode(line, "{", bracketsEnd + 1, true);
					}
					else
					{
						initializerStart = -1;
					}

					string brackets = line.Substring(bracketIndex, 1 + bracketsEnd - bracketIndex);

					if (brackets == "[]" && initializerStart > -1 && !Options.CPlusOptions.UseVectorsForArrays)
					{
						// Without vectors, an empty "[]" with an initializer gets a size from the
						// initializer.
						string sizedBrackets = JavaConversion.InitializerRank(line, initializerStart);

						line = StringExtensions.ReplaceAt(line, bracketIndex, brackets.Length, sizedBrackets);
						brackets = sizedBrackets;

						bracketsEnd = BracketHelper.FindClosingSquareBracket(line, bracketIndex);
					}

					int genericStart = StringHelper.IndexOfCode(line, '<', position);

					string generics;
					if (genericStart > -1 && genericStart < bracketIndex)
					{
						generics = "<" + BracketHelper.GetBracketContents(line, genericStart) + ">";
						generics = OtherReplacements.FormatGenericArguments(generics);
					}
					else
					{
						generics = "";
					}

					int dimensions = BracketHelper.BracketGroupCount(brackets, BracketType.Square);
					bool hasSecondDimension;
					if (dimensions > 1)
					{
						int secondStart = StringExtensions.IndexOfOrdinal(brackets, "][") + 1;
						// hasSecondDimension is true when the second bracket group has contents,
						// as in "[2][3]" but not "[2][]".
						hasSecondDimension = (BracketHelper.GetBracketContents(brackets, secondStart).Length > 0);
					}
					else
					{
						hasSecondDimension = false;
					}

					if (Options.CPlusOptions.UseVectorsForArrays & hasSecondDimension)
					{
						JavaConversion.ConvertRectangularArrayCreation(ref line, position, brackets, bracketIndex, bracketsEnd, typeName, generics);
					}
					else if (!Options.CPlusOptions.UseVectorsForArrays && !hasSecondDimension)
					{
						JavaConversion.ConvertJaggedArrayCreation(ref line, position, brackets, bracketIndex, bracketsEnd, typeName, generics);
					}
					else
					{
						string arrayType = JavaConversion.ArrayTypeName(typeName, brackets, generics, pointerKind);
						if (dimensions > 1)
						{
							int lastClose = brackets.LastIndexOf(']');
							int lastOpen = BracketHelper.FindOpeningBracket(brackets, lastClose);

							if (lastOpen > -1)
							{
								// A rectangular array with a last size other than 0 becomes a
								// RectangularVectors call with every size as an argument, for
								// example "(2, 3)". The sizes are registered and a note is added.
								if (hasSecondDimension && BracketHelper.GetBracketContents(brackets, lastOpen) != "0")
								{
									IReadOnlyList<string> sizes = StatementHelpers.GetArrayDimensions(brackets);
									ExpressionHelper.SplitTypeName(line.Substring(typeStart, bracketIndex - typeStart).Trim(), out string elementTypeName, out string elementGenerics, out string _);
									string elementType = JavaToCPlusTypes.ConvertTypeName(elementTypeName);

									string creation = RectangularVectors.ClassName + "::" + RectangularVectors.MethodName(elementType) + elementGenerics + "(";
									for (int i = 1; i <= sizes.Count; i++)
									{
										if (i > 1)
										{
											creation = creation + ", ";
										}

										creation = creation + sizes[i - 1];
									}
									creation = creation + ")";

									line = StringExtensions.ReplaceAt(line, position, 1 + bracketsEnd - position, creation);

									RectangularVectors.Register(elementType, elementGenerics, sizes);
									ConversionNotes.Add(ConversionIssue.RectangularArrayInitialization);

									continue;
								}
							}

							int firstClose = BracketHelper.FindClosingBracket(brackets, 0);

							// Other multi-dimensional creations keep only the first bracket group.
							brackets = brackets.Substring(0, firstClose + 1);
						}

						string sizeExpression = "";
						// The outer brackets are stripped and inner ones kept. For "[a[0]]", the
						// '[' at index 0 is skipped, "a[0]" is kept, and the final ']' is skipped.
						for (int i = 0; i < brackets.Length; i++)
						{
							if (brackets[i] == '[')
							{
								if (i == 0)
								{
									continue;
								}

								if (!BracketHelper.IsInsideBrackets(brackets, i, BracketType.Square))
								{
									continue;
								}
							}
							else if (brackets[i] == ']' && (i == brackets.Length - 1 || !BracketHelper.IsInsideBrackets(brackets, i, BracketType.Square)))
							{
								continue;
							}

							sizeExpression = sizeExpression + brackets[i];
						}
						sizeExpression = sizeExpression.Trim();

						bool hasEmptyInitializer;
						if (initializerStart > -1)
						{
							hasEmptyInitializer = BracketHelper.GetBracketContents(line, initializerStart).Length == 0;
						}
						else
						{
							hasEmptyInitializer = false;
						}

						string newExpression;
						if (initializerStart > -1 && sizeExpression.Length == 0 && !hasEmptyInitializer)
						{
							//Handle initializations like 'int[] newArray = new int[] {0, 2, 4, 6, 8};'
							newExpression = Keywords.NewKeyword + " " + arrayType;
						}
						else
						{
							if (hasEmptyInitializer)
							{
								// An empty initializer gives a plain "new" of the array type
								// unless the size is made only of commas. In that case, and
								// whenever there is no initializer, the size is passed in
								// parentheses.
								if (sizeExpression.Length == 0 || !StringHelper.ConsistsOf(sizeExpression, ","))
								{
									//Handle initializations like 'int[] newArray = new int[] {};'
									newExpression = Keywords.NewKeyword + " " + arrayType;
								}
								else
								{
									newExpression = Keywords.NewKeyword + " " + arrayType + "(" + sizeExpression + ")";
								}
							}
							else
							{
								newExpression = Keywords.NewKeyword + " " + arrayType + "(" + sizeExpression + ")";
							}
						}

						line = StringExtensions.ReplaceAt(line, position, 1 + bracketsEnd - position, newExpression);

						//Fix the bracing code placement if there's an array creation that contains an initialization in curly braces.
						line = StringHelper.ReplaceWord(line, "  {", " {", false, true);
					}
				}
				else
				{
					string cppType = JavaToCPlusTypes.ConvertTypeName(typeName);
					string typeArguments = "";

					if (parenIndex > -1 && StringHelper.PreviousNonSpaceChar(line, parenIndex - 1) == '>')
					{
						int genericEnd = line.LastIndexOf('>', parenIndex - 1);

						int genericStart = BracketHelper.FindOpeningAngleBracket(line, genericEnd);

						if (genericStart > -1)
						{
							typeArguments = line.Substring(genericStart, 1 + genericEnd - genericStart);

							typeArguments = OtherReplacements.FormatGenericArguments(typeArguments);
						}
					}

					CodeMap.AddHeaderReferencedType(cppType, TypeArgumentLogic.CountArguments(typeArguments));

					// ConstructorHandled may change parenIndex, which the following steps use.
					Exceptions.ConstructorHandled(ref line, cppType, position, ref parenIndex);

					// In a throw statement the new is removed, because C++ throws the object
					// itself. For types accepted by IsSystemException, a string argument is converted to bytes
					// according to the selected string type.
					if (StringHelper.StartsWithAt(line, 0, Keywords.Throw, true, true))
					{
						int afterNew = position + Keywords.NewKeyword.Length;
						string createdType = IdentifierHelper.GetQualifiedIdentifierForwards(line, afterNew);
						if (createdType.Length > 0 && parenIndex > -1)
						{
							int closeParen = BracketHelper.FindClosingBracket(line, parenIndex);
							if (closeParen > -1)
							{
								string arguments = BracketHelper.GetBracketContents(line, parenIndex, closeParen);

								// With a non-literal string argument to a system exception, the
								// argument is converted to bytes with the wstring_convert form for
								// the chosen string type. The other string types are left as they
								// are.
								if (Exceptions.IsSystemException(createdType))
								{
									if (!StringHelper.IsStringLiteral(arguments) && TypeLookup.IsStringExpression(arguments))
									{
										parenIndex = line.IndexOf('(', afterNew);
										closeParen = BracketHelper.FindClosingBracket(line, parenIndex);

										if (Options.CPlusOptions.StringType == CppStringType.StdWString)
										{
											line = StringExtensions.ReplaceAt(line, parenIndex + 1, closeParen - parenIndex - 1, "std::wstring_convert<std::codecvt_utf8<wchar_t>, wchar_t>().to_bytes(" + arguments + ")");
										}
										else if (Options.CPlusOptions.StringType == CppStringType.StdU16String)
										{
											line = StringExtensions.ReplaceAt(line, parenIndex + 1, closeParen - parenIndex - 1, "std::wstring_convert<std::codecvt_utf8_utf16<char16_t>, char16_t>().to_bytes(" + arguments + ")");
										}
										else if (Options.CPlusOptions.StringType == CppStringType.StdU32String)
										{
											line = StringExtensions.ReplaceAt(line, parenIndex + 1, closeParen - parenIndex - 1, "std::wstring_convert<std::codecvt_utf8<char32_t>, char32_t>().to_bytes(" + arguments + ")");
										}
									}
								}
								else
								{
									Exceptions.AddIfSystemOrCustomException(ref line, createdType, this.Includes, arguments);
								}
							}
						}

						// In a throw, "new " is removed, for example "throw new Foo(x);" becomes
						// "throw Foo(x);".
						line = line.Remove(position, Keywords.NewKeyword.Length + 1);
					}
					else if (JavaConversion.FollowsUsingAliasAssignment(line, position))
					{
						line = line.Remove(position, Keywords.NewKeyword.Length + 1);
					}
					else if (JavaToCPlusTypes.IsValueType(cppType) && !(ConversionSymbolTable.Instance.IsEnumType(cppType)))
					{
						//Remove the 'new' keyword when the object type is a value type.
						line = line.Remove(position, Keywords.NewKeyword.Length + 1);
					}
					else if (Options.CPlusOptions.UseSmartPointers)
					{
						// With Options.CPlusOptions.UseSmartPointers, "new Foo<Bar>(x)" becomes
						// "std::make_shared<Foo<Bar>>(x)". Only the text from new to the end of
						// the type is replaced. An unclosed '<' ends the whole method, so later
						// new expressions in the line stay as they are.
						int typeNameStart = StringExtensions.IndexOfOrdinal(line, typeName, position);
						int typeNameEnd = typeNameStart + typeName.Length;

						int typeEnd;
						if (typeNameEnd < line.Length && StringHelper.NextNonSpaceChar(line, typeNameEnd) == '<')
						{
							int genericStart = line.IndexOf('<', typeNameEnd);

							int genericEnd = BracketHelper.FindClosingAngleBracket(line, genericStart);

							if (genericEnd > -1)
							{
								typeEnd = genericEnd;
							}
							else
							{
								//Skip setting up 'make_shared'.
								return;
							}
						}
						else
						{
							typeEnd = typeNameEnd - 1;
						}

						string fullType = line.Substring(typeNameStart, 1 + typeEnd - typeNameStart);

						line = StringExtensions.ReplaceAt(line, position, 1 + typeEnd - position, "std::make_shared<" + fullType + ">");
					}
					else if (this.InMethodBody && BracketHelper.IsInsideBrackets(line, position, BracketType.Round) && !Options.CPlusOptions.UseSmartPointers)
					{
						int closeParen = BracketHelper.FindClosingBracket(line, parenIndex);

						if (closeParen > -1 && closeParen + 1 < line.Length)
						{
							char followingChar = StringHelper.NextNonSpaceChar(line, closeParen + 1);

							if (followingChar == ',' || followingChar == ')')
							{
								// In raw-pointer mode, a new passed as an argument goes to
								// ExtractTemporaryForAddressOf, except on lines with a
								// parenthesized header other than if or while.
								if (!MethodHelper.HasParenthesizedHeader(line) || StringHelper.StartsWithAt(line, 0, Keywords.If, true, true) || StringHelper.StartsWithAt(line, 0, Keywords.While, true, true))
								{
									JavaConversion.ExtractTemporaryForAddressOf(ref line, ref position, cppType, typeArguments, parenIndex, closeParen);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Inserts a private outerInstance field and a blank line after the class's '{'. Unless
		/// HasContainedMembers is set, it also inserts a public no-argument constructor, which calls base(...)
		/// when the base class qualifies.
		/// </summary>
		private void AddOuterInstanceMembers(string line, string className, List<string> lines, int lineIndex, string baseClass)
		{
			if (CodeBlockHelper.FindInBlock(lines, "{", lineIndex, true, false, out int braceIndex, "", false))
			{
				string indent = StringHelper.GetLeadingWhitespace(line);
				if (EnclosingTypes.Instance.NamespaceDepth > 0 && indent.Length > Indentation.IndentString.Length)
				{
					// One indent unit is taken off because inserted lines pass through ConvertLine
					// later. That method adds the namespace unit again when the same counter is
					// positive.
					indent = indent.Substring(Indentation.IndentString.Length);
				}

				string outerClass = EnclosingTypes.Instance.OuterClassPath;
				string outerGenerics = EnclosingTypes.Instance.UsingList;

				int insertIndex = braceIndex + 1;
				// The inserted lines are Java-style text. The field, the optional constructor with
				// base(...), and the blank lines are converted by ConvertLine when it reaches
				// them.
				lines.Insert(insertIndex, indent + Indentation.IndentString + "private " + outerClass + outerGenerics + " outerInstance;");
				insertIndex++;
				lines.Insert(insertIndex, "");

				MiscellaneousStatements classInfo = ConversionSymbolTable.Instance.CurrentDataType;
				if (classInfo == null || !(classInfo.HasContainedMembers))
				{
					insertIndex++;
					lines.Insert(insertIndex, indent + Indentation.IndentString + "public " + className + "()");
					insertIndex++;
					lines.Insert(insertIndex, indent + Indentation.IndentString + "{");

					if (baseClass.Length > 0)
					{
						MiscellaneousStatements baseClassInfo = ConversionSymbolTable.Instance.FindDataType(baseClass);

						if (baseClassInfo != null && baseClassInfo.RequiresQualification)
						{
							string baseArguments = LineConversionHelper.GetOuterInstanceArguments(baseClass, outerClass);

							insertIndex++;
							lines.Insert(insertIndex, indent + Indentation.IndentString + Indentation.IndentString + "base(" + baseArguments + ");");
						}
					}

					insertIndex++;
					lines.Insert(insertIndex, indent + Indentation.IndentString + "}");
					insertIndex++;
					lines.Insert(insertIndex, "");
				}
			}
		}

		public void TakePendingLabel(BlockType blockType, out string label)
		{
			label = "";

			// A label is kept for loop and statement blocks. Type, method and constructor blocks
			// leave it pending.
			if (blockType != BlockType.ClassBlock && blockType != BlockType.EnumBlock && blockType != BlockType.InterfaceBlock && blockType != BlockType.MethodBlock && blockType != BlockType.ConstructorBlock)
			{
				if (this.pendingLabel.Length > 0)
				{
					label = this.pendingLabel;
					this.pendingLabel = "";
				}
			}
		}

		private BlockState PopBlock(List<string> lines, int lineIndex, bool requireWaitingForClosingBrace, out bool closedClass, out bool closedMethod, out bool closedEnum, out bool closedInterface, out bool restoreHeaderBuilder)
		{
			closedClass = false;
			closedMethod = false;
			closedEnum = false;
			closedInterface = false;
			restoreHeaderBuilder = false;

			if (this.OpenBlocks.Count == 0)
			{
				return null;
			}

			// The block is popped before the status check, so a block that is not waiting is
			// removed even though null is returned.
			var block = this.OpenBlocks.Pop();
			if (requireWaitingForClosingBrace)
			{
				if (block.Status != TypeParseState.WaitingForClosingBrace)
				{
					return null;
				}
			}

			switch (block.State)
			{
				case BlockType.MethodBlock:
				case BlockType.ConstructorBlock:

					// Closing a method or constructor asks ConvertLine to restore the header
					// builder in split mode.
					closedMethod = true;
					restoreHeaderBuilder = true;
					break;
				case BlockType.EnumBlock:

					closedEnum = true;
					break;
				case BlockType.InterfaceBlock:

					closedInterface = true;
					break;
				case BlockType.ClassBlock:

					closedClass = true;
					break;
				case BlockType.UnknownBlock:

					// the block wasn't recognized, so do nothing
					break;
				case BlockType.LockBlock:
					break;
				case BlockType.IfBlock:
					break;
				case BlockType.ElseIfBlock:
					break;
				case BlockType.ElseBlock:
					break;
				case BlockType.SwitchBlock:
					break;
				case BlockType.DoWhileBlock:
					break;
				case BlockType.WhileBlock:
					break;
				case BlockType.ForBlock:
					break;
				case BlockType.TryBlock:
					break;
				case BlockType.CatchBlock:

					break;
			}

			return block;
		}

		// Names the block-statement helpers (EnumConverter, ExpressionHelper) use for this state.
		public Stack<BlockState> BlockStack => this.OpenBlocks;

		public Stack<BlockState> Blocks => this.OpenBlocks;


		public StringBuilder Output => this.CurrentOutput;



		/// <summary>
		/// ConvertLine sets this to the running instance. Current creates a new context only when
		/// no pass has run yet.
		/// </summary>
		private static ConversionContext current;

		/// <summary>
		/// The file whose lines ConvertLine converts (its fileName argument).
		/// </summary>
		public string FileName { get; private set; } = "";

		/// <summary>
		/// This stays null until AddMemberReplacements first runs.
		/// </summary>
		private List<MemberReplacement> activeMemberReplacements;

		/// <summary>
		/// The pass whose ConvertLine runs, or ran last. ConversionContext.Current/Instance and
		/// ConversionState.Current read the current type and symbols through it.
		/// </summary>
		public static ConversionContext Current => current ??= new ConversionContext();

		public static ConversionContext Instance => Current;

		/// <summary>
		/// ClassLevel and DeclarationLevel both return the class depth.
		/// </summary>
		public int ClassLevel => EnclosingTypes.Instance.ClassDepth;

		public int DeclarationLevel => EnclosingTypes.Instance.ClassDepth;

		/// <summary>
		/// This is 1 once a package namespace has been opened, otherwise 0.
		/// </summary>
		public int IndentLevel => this.inNamespace ? 1 : 0;

		public string ClassFullName => EnclosingTypes.Instance.QualifiedClassName;

		public string CurrentTypeName => EnclosingTypes.Instance.QualifiedClassName;

		public string CurrentClassFullName => EnclosingTypes.Instance.QualifiedClassName;

		public string CurrentTypePath => EnclosingTypes.Instance.ClassPath;

		public string CurrentNamespace => EnclosingTypes.Instance.Namespace;

		public string BaseClassName => EnclosingTypes.Instance.ScopeParentName;

		public string ClassQualifier => EnclosingTypes.Instance.QualifiedTypePrefix;

		public string GetClassName() => EnclosingTypes.Instance.CurrentClassName();

		public string CurrentClassName() => EnclosingTypes.Instance.CurrentClassName();

		public string GetTypeParameterDeclaration(int index) => EnclosingTypes.Instance.GetScopeGeneric(index);

		public bool IsUserClass(string typeName) => ConversionSymbolTable.Instance.IsDataType(typeName);

		public bool IsUserValueType(string typeName) => ConversionSymbolTable.Instance.IsEnumType(typeName);

		public void GetVariableType(string name, out string typeName, out string typeArguments, out string arrayRanks) => ConversionSymbolTable.Instance.TryGetVariableType(name, out typeName, out typeArguments, out arrayRanks);

		/// <summary>
		/// The member rules of the types the class being converted extends or implements (loaded at
		/// its header by CustomReplacementHelper.LoadMemberReplacements); null before any.
		/// </summary>
		public IReadOnlyList<MemberReplacement> ActiveMemberReplacements => this.activeMemberReplacements;

		public void AddMemberReplacements(IReadOnlyList<MemberReplacement> replacements)
		{
			// The list is created on first use. Later calls add to it, and nothing here clears it.
			this.activeMemberReplacements ??= new List<MemberReplacement>();
			this.activeMemberReplacements.AddRange(replacements);
		}

		// MainPass drives the pass through these names.
		public void SetOutput(StringBuilder builder) => this.SetCurrentOutput(builder);

		/// <summary>
		/// ProcessLine forwards to ConvertLine with the same arguments.
		/// </summary>
		public void ProcessLine(ref string line, List<string> lines, ref int lineIndex, bool isSubLine, bool updateIndentation, StringBuilder sourceBuilder, StringBuilder headerBuilder, ref bool splitHeaderAndSource, bool splitByDefault, string fileName) => this.ConvertLine(ref line, lines, ref lineIndex, isSubLine, updateIndentation, sourceBuilder, headerBuilder, ref splitHeaderAndSource, splitByDefault, fileName);

		/// <summary>
		/// Finish is CloseNamespace, so it writes the namespace '}' only if a package line was
		/// converted.
		/// </summary>
		public void Finish(bool splitHeaderAndSource, StringBuilder sourceBuilder) => this.CloseNamespace(splitHeaderAndSource, sourceBuilder);

		// MainPass (MPass.cs) reads the pass through these names.

		/// <summary>
		/// The state a nested pass (lambda body) runs on: a copy (StateCopy), so resetting it leaves this
		/// pass's blocks and renames untouched while the output builder stays shared.
		/// </summary>
		public ConversionContext Root => this.StateCopy;

		/// <summary>
		/// With reset, the per-file state starts empty: enum names, renames, the indentation and the
		/// math-constants flag. The blocks stay: a lambda body pass runs on a copy taken inside a member
		/// body (its block stack copied), so the locals declared before the lambda keep their levels; a
		/// new context starts without any. The lines converted are a member body's (SetInMethodBody sets InMethodBody),
		/// also for a field's lambda, whose body would otherwise be taken for an initializer block.
		/// </summary>
		public void Initialize(bool reset)
		{
			// Without reset, the copied state is used as it is.
			if (!reset)
				return;
			this.DeclaredTypeNames = new List<string>();
			this.TypeRenames = new Dictionary<string, string>();
			this.QualifiedTypeRenames = new Dictionary<string, string>();
			this.MethodIndent = "";
			this.UsesMathConstants = false;
			// InMethodBody is set, so the lines that follow are read as a member body.
			this.SetInMethodBody(true);
		}

		public string ClassName => EnclosingTypes.Instance.CurrentClassName();

		public static bool CStyleOutput { get; set; }

		public static string CurrentScope { get; set; } = "";
	}
}
