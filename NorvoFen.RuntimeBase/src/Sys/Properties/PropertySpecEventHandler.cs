/*
 * Event handler signature with a nullable sender and property spec arguments.
 */
namespace NorvoFen.RuntimeBase.Sys.Properties;

public delegate void PropertySpecEventHandler(object? sender, PropertySpecEventArgs e);
