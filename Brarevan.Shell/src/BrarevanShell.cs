/*
 * Declares shared vocabulary types in three namespaces: enums, two event delegate signatures, and
 * four interfaces for sample, model, wizard-page and settings-page controls. None of it has
 * behaviour; implementers supply all logic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Brarevan.Shell.Dialogs;


namespace Brarevan.Shell
{
    public enum FileType
    {
        Sample,
        Plan,
        Distribution,
        Model,
        Result,
        Graphic
    };

    public enum WindowType
    {
        Dockable,
        Floating,
        Hidden
    };

    /// <summary>
    /// Unknown is the first member, so it has value zero and is what default(SampleType) holds.
    /// </summary>
    public enum SampleType
    {
        Unknown,
        WithoutCovariate,
        WithCovariate,
    };

}

namespace Brarevan.Shell.Controls
{
    /// <summary>
    /// Both delegates use the sender-plus-args event shape and differ only in the ValueEventArgs
    /// type argument: Int32 here and Double below.
    /// </summary>
    public delegate void IntValueEventHadler(object sender, ValueEventArgs<Int32> e);
    public delegate void DoubleValueEventHadler(object sender, ValueEventArgs<Double> e);

}

namespace Brarevan.Shell.Interfaces
{
    public interface ISampleControl
    {
        SampleProjectItem ProjectItem { get; }

        void DescriptiveStatistics();
        void EmpiricalDistributionFunction();
        void EmpiricalReliabilityFunction();
        void KaplanMeierEstimation();
        void NelsonAalenEstimation();
        void EstimateParameters();
        void DistributionIdentification();
    }

    public interface IModelControl
    {
        Boolean IsNotNull { get; }
        Boolean IsParametricModel { get; }

        void DistributionFunction();
        void RiskFunction();
        void ReliabilityFunction();
        void FrequencyFunction();
        void IntensityFunction();
        void Prognosis();
    }

    public interface IWizardPage
    {
        String PageName { get; }
        /// <summary>
        /// Unlike PageName, IsEnabled has a setter, so a caller can switch a page on or off through
        /// the interface.
        /// </summary>
        Boolean IsEnabled { get; set; }
    }

    public interface ISettingsPage
    {
        String PageName { get; }

        void Save();
    }

}
