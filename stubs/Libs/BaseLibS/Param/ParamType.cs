// Stand-in for the outside library BaseLibS.Param: the kinds of parameter.
namespace BaseLibS.Param {
    public enum ParamType {
        FILE,
        STRING,
        INT,
        SINGLECHOICE,
        MULTICHOICE,
        SINGLECHOICEWITHSUBPARAMS,
        PASTEMATRIX
    }
}
