// Stand-in for the outside library BaseLibS.Util: localised user-interface words.
namespace BaseLibS.Util {
    public static class Loc {
        public static string Session => "Session";
    }
}
