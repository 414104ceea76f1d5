/*
 * Declares a matrix activity that writes outData from inData under parameters. Any supplementary
 * tables and documents come back through the ref arguments.
 */
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusLibS.Data.Matrix {
    public interface IMatrixToMatrix : IMatrixActivity, IToMatrix {
        void ProcessData(IMatrixData inData, IMatrixData outData, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData mdata, ref string errString);
    }
}
