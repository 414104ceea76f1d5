/*
 * Adapts plugins written against a subject, session or run level interface to the collection-level
 * image processing interface. The abstract base forwards every descriptive member to the wrapped
 * plugin and builds the parameter list, and each subclass decides which parts of the collection
 * its ProcessData hands to the plugin. The run wrapper depends on the run-selection parameter that
 * GetParameters appends.
 */
using BaseLibS.Api.Image;
using BaseLibS.Drawing;
using BaseLibS.Graph;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusApi.Image;
using System;

namespace PerseusLibS.Data.Image
{
    /// <summary>
    /// Subclasses supply the plugin through ProcessingBase; every property here reads from it on
    /// each access rather than caching.
    /// </summary>
    public abstract class ImageProcessingBaseImpl : IImageProcessing
    {
        protected abstract IImageProcessingBase ProcessingBase { get; }

        public abstract void ProcessData(IImageData mdata, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo);

        public string Name => ProcessingBase.Name;

        public string Description => ProcessingBase.Description;

        public float DisplayRank => ProcessingBase.DisplayRank;

        public bool IsActive => ProcessingBase.IsActive;

        public int GetMaxThreads(Parameters parameters)
        {
            return ProcessingBase.GetMaxThreads(parameters);
        }

        public bool HasButton => ProcessingBase.HasButton;

        public string Url => ProcessingBase.Url;

        public Bitmap2 DisplayImage => ProcessingBase.DisplayImage;

        public string Heading => ProcessingBase.Heading;

        public string HelpOutput => ProcessingBase.HelpOutput;

        public string[] HelpSupplTables => ProcessingBase.HelpSupplTables;

        public int NumSupplTables => ProcessingBase.NumSupplTables;

        public string[] HelpDocuments => ProcessingBase.HelpDocuments;

        public int NumDocuments => ProcessingBase.NumDocuments;

        public Parameters GetParameters(IImageData mdata, ref string errString)
        {
            // The plugin's filter type decides whether a run chooser built from the current
            // collection is appended to its own parameters.
            switch (ProcessingBase.FilterParameterType)
            {
                case ImageFilterParameterType.None:
                    return ProcessingBase.GetParameters();
                case ImageFilterParameterType.Run:
                    Parameters param = ProcessingBase.GetParameters();
                    // The label "Select Runs" must stay identical to the name
                    // ImageProcessingRunImpl reads back in ProcessData.
                    param.Add(ImageUtils.MakeSelectionOptionsFunc(mdata, "Select Runs"));
                    return param;
                // Any filter type other than None or Run throws, so adding a new filter type
                // requires a case here.
                default:
                    throw new Exception("Never get here.");
            }
        }
    }

    public class ImageProcessingRunImpl : ImageProcessingBaseImpl
    {
        private readonly IImageProcessingRun proc;

        public ImageProcessingRunImpl(IImageProcessingRun proc)
        {
            this.proc = proc;
        }

        protected override IImageProcessingBase ProcessingBase => proc;

        public override void ProcessData(IImageData mdata, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo)
        {
            // Turns the chosen runs into names, then into three parallel index lists, where the
            // i-th entries together locate one functional run by subject, session and run.
            var runNames = ImageUtils.GetSelectedRunsFunc(mdata,
                (SingleChoiceWithSubParams)param.GetParam("Select Runs"));
            (var subjInds, var sessInds, var runInds) = ImageUtils.GetIndicesSelectedFunc(mdata, runNames);
            for (int i = 0; i < subjInds.Count; i++)
            {
                var func = mdata[subjInds[i]].GetSessionAt(sessInds[i]).GetFuncAt(runInds[i]);
                // The plugin is called once per selected run, in list order, and supplTables is
                // left unchanged.
                proc.ProcessData(func, param, processInfo);
            }
        }
    }

    public class ImageProcessingSessionImpl : ImageProcessingBaseImpl
    {
        private readonly IImageProcessingSession proc;

        public ImageProcessingSessionImpl(IImageProcessingSession proc)
        {
            this.proc = proc;
        }

        protected override IImageProcessingBase ProcessingBase => proc;

        public override void ProcessData(IImageData mdata, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo)
        {
            // Visits every session of every subject, subject by subject, calling the plugin once
            // per session.
            for (int i = 0; i < mdata.Count; i++)
            {
                for (int j = 0; j < mdata[i].SessionCount; j++)
                {
                    proc.ProcessData(mdata[i].GetSessionAt(j), param, processInfo);
                }
            }
        }
    }

    public class ImageProcessingSubjectImpl : ImageProcessingBaseImpl
    {
        private readonly IImageProcessingSubject proc;

        public ImageProcessingSubjectImpl(IImageProcessingSubject proc)
        {
            this.proc = proc;
        }

        protected override IImageProcessingBase ProcessingBase => proc;

        public override void ProcessData(IImageData mdata, Parameters param, ref IData[] supplTables,
            ProcessInfo processInfo)
        {
            // Calls the plugin once per subject in collection order; sessions and runs are left to
            // the plugin.
            for (int i = 0; i < mdata.Count; i++)
            {
                proc.ProcessData(mdata[i], param, processInfo);
            }
        }
    }
}
