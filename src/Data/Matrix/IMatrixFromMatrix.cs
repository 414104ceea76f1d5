/*
 * Declares a matrix activity that fills outData from inData using the given parameters. Extra
 * tables and documents can be returned through the ref arguments.
 */
using BaseLibS.Param;
using PerseusApi.Document;
using PerseusApi.Generic;
using PerseusApi.Matrix;

namespace PerseusLibS.Data.Matrix {
    public interface IMatrixFromMatrix : IMatrixActivity, IFromMatrix {
        void ProcessData(IMatrixData inData, IMatrixData outData, Parameters param, ref IMatrixData[] supplTables,
            ref IDocumentData[] documents, ProcessInfo processInfo);
        Parameters GetParameters(IMatrixData mdata, ref string errString);
    }
}
