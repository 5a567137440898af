/*
 * Names how InTouchContext configured its SQLite connection; NotConfigured until OnConfiguring
 * runs.
 */
namespace InTouch.Sqlite.Context;

public enum ContextMode
{
    NotConfigured,

    File,
    Memory,
    
    Custom
}
