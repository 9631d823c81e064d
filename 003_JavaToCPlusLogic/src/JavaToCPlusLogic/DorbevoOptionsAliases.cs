// Names under which the option classes reach the one settings store.
global using AppSettings = JavaToCPlusLogic.DorbevoOptions;
global using Settings = JavaToCPlusLogic.DorbevoOptions;
