// Stand-in for the outside library PerseusApi.Generic: the kinds of annotation column.
namespace PerseusApi.Generic {
    public enum AnnotType {
        Text,
        Multi,
        Categorical,
        Numerical
    }
}
