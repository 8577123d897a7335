// Stand-in for the add-in's Office setup (Word2010\Setup\setup.exe on the install medium), which
// registers the add-in with Word. Word is not on this machine: it registers nothing and exits 0.
class Program
{
    static int Main() { return 0; }
}
