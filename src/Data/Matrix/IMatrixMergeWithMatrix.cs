/*
 * Declares a matrix activity that merges a base matrix with a second input matrix. GetParameters
 * receives both matrices, and ProcessData takes both plus ref slots for supplementary tables and
 * documents.
 */
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusLibS.Data.Matrix {
    public interface IMatrixMergeWithMatrix : IMatrixActivity, IMergeWithMatrix {
        void ProcessData(IMatrixData data, IMatrixData inMatrix, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData data, IMatrixData inMatrix, ref string errString);
    }
}
