// The names the desktop program's files use for classes that are written once, here or in the
// conversion library.

// Edition: the program state of the library.
global using Edition = AppState;
global using ProductEdition = AppState;
global using LicenseStatus = AppState;
global using WhatProductCanTarget = AppState;

// Message boxes and the main window.
global using ClassTaskDialog = Notification;
global using MessageHelper = Notification;
global using MessageDialog = Notification;
global using WindowManager = Notification;

// The user's preferences and the conversion history.
global using FolderSettings = MyPreferences;
global using FontSettings = MyPreferences;
global using WindowLayout = MyPreferences;
global using HistorySortState = MyPreferences;
global using JavaToCsharpConverter = UserSettings;
global using Folders = AvaloniaMVVM.Data.Folders;

// Launchers and the product's identity.
global using WebLinks = ExternalLauncher;
global using ProductInfo = ExternalLauncher;
global using JavaConverter = ProductKind;
global using ConversionMode = ProductKind;
global using ProductNames = ProductKind;
global using PickProduct = ProductKind;
global using LogicSettings = LanguageSettings;
global using DeploymentInfo = StoreEdition;
global using ToolbarState = StartupWarningGate;

// Searching the snippet boxes.
global using CodeWindow = SnippetSide;
global using SearchState = TextSearch;
global using Search = TextSearch;
global using SnippetFinder = TextSearch;

// Option dialogs and the options store of the library.
global using OptionKeywords = MenuOptions;
global using OptionDefaults = JavaToCPlusLogic.DorbevoOptions;
global using ConverterOptions = JavaToCPlusLogic.DorbevoOptions;
global using DorbevoOptions = JavaToCPlusLogic.DorbevoOptions;
global using CPlusOptions = Options.CPlusOptions;
global using ThrowsClauseConversion = Options.ThrowsClauseConversion;
global using FieldInitializationMode = Options.FieldInitializationMode;

// Entries of the options store.
global using StackAllocatedClass = StackAllocatedType;
global using AdditionalStackAllocationType = StackAllocatedType;
global using StringReplacement = FindReplaceOption;
global using CommentMessageID = LorriVik.ConversionIssue;

// Text helpers of the library.
global using StringFunctions = Copyright.LorriVik.JavaToCPlusLogic.StringExtensions;
global using StringUtility = Copyright.LorriVik.JavaToCPlusLogic.StringExtensions;
global using TextMatching = Copyright.LorriVik.JavaToCPlusLogic.StringExtensions;
global using FileSystemHandler = FileUtility;

// The trace of the run.
global using TraceLog = Logger;
global using DiagnosticTextFile = Logger;
