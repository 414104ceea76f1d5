// Stand-in for the outside library PerseusApi.Matrix: marker of activities that work on matrices.
namespace PerseusApi.Matrix {
    public interface IMatrixActivity {
    }
}
