// Names the desktop program's files use for classes written under another name.

// The folder conversion link compares the same way as the history's context menu.
global using OutputFileComparer = Dorbevo.CompareWindow;

// The library's StackAllocatedTypes is internal to it; the desktop program's part of it
// is the text its list dialog shows as help.
global using StackAllocatedTypes = Dorbevo.StackAllocatedTypes;
