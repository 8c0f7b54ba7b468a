// The scripts import SQLite4Unity3d, a Unity copy of sqlite-net; the served sqlite-net-pcl has the same API
// under namespace SQLite, so the names they use are brought in from there.
global using SQLiteConnection = SQLite.SQLiteConnection;
global using SQLiteOpenFlags = SQLite.SQLiteOpenFlags;
global using PrimaryKey = SQLite.PrimaryKeyAttribute;

namespace SQLite4Unity3d
{
}
