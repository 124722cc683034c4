/*
 * Holds the application's single project: a root group of sample items plus one extra sample item,
 * OtherItems, whose models belong to no sample. Query properties flatten models, random variates
 * and plans across OtherItems and every sample. Changes to the root are relayed as property-change
 * notifications. Saving and opening go through XmlSerializer, which calls WriteXml and ReadXml.
 * The project file records only names and file paths, and ReadXml reopens each sample and model
 * from its own file and re-adds it to the shared Instance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Brarevan.Core;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Interfaces;
using Brarevan.Shell.Properties;
using Microsoft.Win32;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Brarevan.Shell {
  public sealed class Project: IXmlSerializable, INotifyPropertyChanged {
    /// <summary>
    /// Created on the first read of Instance; the constructor is private, so this is the only
    /// Project built here.
    /// </summary>
    readonly static Lazy<Project> Lazy = new Lazy<Project> (() => new Project ());
    readonly ProjectGroup _root;
    /// <summary>
    /// A one-element array holding OtherItems, so AllItems can concatenate it ahead of the root
    /// samples as a plain sequence.
    /// </summary>
    readonly SampleProjectItem[] _otherItems;

    public SampleProjectItem OtherItems { get; private set; }
    public IEnumerable<ProjectItem> SamplesWithoutCovariate { get { return _root.Items.Where (item => item.Control is SampleControl); } }
    public IEnumerable<ProjectItem> SamplesWithCovariate { get { return _root.Items.Where (item => item.Control is SampleWithCovariateControl); } }
    public IEnumerable<ProjectItem> Samples { get { return _root.Items; } }
    /// <summary>
    /// OtherItems comes first, then the root samples. The loops below cast each element to
    /// SampleProjectItem, so an element of any other type would throw InvalidCastException.
    /// </summary>
    public IEnumerable<ProjectItem> AllItems { get { return _otherItems.Concat (_root.Items); } }

    public IEnumerable<ProjectItem> Models { get {
      var models = new List<ProjectItem> ();
      foreach (SampleProjectItem item in AllItems)
        models.AddRange (item.Models.Items.Where (model => model.Control is ModelControl));
      return models;
    } }

    /// <summary>
    /// Looks at the model object inside each ModelControl, so only ParametricModel instances are
    /// returned and other models held by a ModelControl are left out.
    /// </summary>
    public IEnumerable<ProjectItem> ParametricModels { get {
      var parametricModels = new List<ProjectItem> ();
      foreach (SampleProjectItem item in AllItems)
        foreach (var model in item.Models.Items) {
          var modelControl = model.Control as ModelControl;
          if (modelControl != null && modelControl.Model is ParametricModel)
            parametricModels.Add (model);
        }
      return parametricModels;
    } }

    public IEnumerable<ProjectItem> RVariates { get {
      var rvariates = new List<ProjectItem> ();
      foreach (SampleProjectItem item in AllItems)
        rvariates.AddRange (item.Models.Items.Where (model => model.Control is RVariateControl));
      return rvariates;
    } }

    /// <summary>
    /// Unlike the model queries, plans are not filtered by control type; every item in each Plans
    /// collection is returned.
    /// </summary>
    public IEnumerable<ProjectItem> Plans { get {
      var plans = new List<ProjectItem> ();
      foreach (SampleProjectItem item in AllItems)
        plans.AddRange(item.Plans.Items);
      return plans;
    } }

    #region Singleton
    public static Project Instance {
      get { return Lazy.Value; }
    }

    Project () {
      _root = new ProjectGroup (Resources.Project);
      // Only changes to the root collection raise these. Changes to models, variates or plans
      // inside an item do not notify Models, ParametricModels, RVariates or Plans.
      _root.Items.CollectionChanged += (sender, e) => {
        OnPropertyChanged ("SamplesWithoutCovariate");
        OnPropertyChanged ("SamplesWithCovariate");
        OnPropertyChanged ("Samples");
        OnPropertyChanged ("AllItems");
      };
      OtherItems = new SampleProjectItem ();
      _otherItems = new[] {
        OtherItems
      };
    }
    #endregion

    public void AddItem (SampleProjectItem item) {
      _root.Items.Add(item);
      // ParentItem lets the item's Removed handler remove it from this group later.
      item.ParentItem = _root;
      Log.Instance.Add (LogLevel.Project, string.Format (Resources.Log_AddToProject, item.Name));
    }

    /// <summary>
    /// Closes every window and empties the project (New project and Close project).
    /// </summary>
    public void Close () {
      App.CloseWindows ();
      _root.Items.Clear ();
      // OtherItems itself is kept, because it is the fixed element of _otherItems; only its models
      // are emptied.
      OtherItems.Models.Items.Clear ();
    }

    public void Save () {
      var dialog = new SaveFileDialog {
        Filter = Resources.ProjectFileFilter,
        DefaultExt = ".lpr"
      };

      // ShowDialog returns a nullable bool, so both a cancel (false) and null return here.
      if (dialog.ShowDialog () != true) return;
      var serializer = new XmlSerializer(typeof(Project));
      using (var writer = new StreamWriter(dialog.FileName)) {
        // The serializer calls WriteXml on this instance.
        serializer.Serialize (writer, this);
      }
    }

    public void Open () {
      var dialog = new OpenFileDialog {
        Filter = Resources.ProjectFileFilter,
        DefaultExt = ".lpr"
      };

      if (dialog.ShowDialog() != true) return;
      var serializer = new XmlSerializer(typeof(Project));
      using (var stream = new FileStream (dialog.FileName, FileMode.Open)) {
        // The returned object is discarded; ReadXml writes everything into Instance.
        serializer.Deserialize(stream);
      }
    }

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    internal void OnPropertyChanged(string name) {
      var handler = PropertyChanged;
      if (handler != null)
        handler (this, new PropertyChangedEventArgs (name));
    }
    #endregion

    #region IXmlSerializable
    public XmlSchema GetSchema () {
      return null;
    }

    public void ReadXml (XmlReader reader) {
      App.CloseWindows ();
      // The samples and the models under OtherItems are cleared, as Close does.
      Instance._root.Items.Clear ();
      Instance.OtherItems.Models.Items.Clear ();

      // Reads the whole project element into memory before walking it.
      XElement root = XElement.Load(reader);
      // A missing "Models" or "Samples" element throws NullReferenceException. An item written
      // without a File attribute (its Save As was cancelled) is skipped, with a sample's models.
      foreach (var model in root.Element ("Models").Elements ("Model")) {
        ReadModel (model, Instance.OtherItems);
      }
      foreach (var sample in root.Element ("Samples").Elements ("Sample")) {
        if (sample.Attribute ("File") == null) continue;
        var fileName = sample.Attribute ("File").Value;

        WindowControl sampleControl;
        // The sample file is loaded once only to check its root element name. It is then opened
        // again by Sample<T>.Open. Any root name other than SampleOfObservation is read as a
        // sample with covariate.
        if (XElement.Load (fileName).Name.LocalName == "SampleOfObservation") {
          var s = Sample<Observation>.Open (fileName);
          sampleControl = new SampleControl (s, fileName);
        }
        else {
          var s = Sample<ObservationWithCovariate>.Open(fileName);
          sampleControl = new SampleWithCovariateControl (s, fileName);
        }
        App.AddWindow (sampleControl, sampleControl.Title, WindowType.Hidden);
        // The sample's ProjectItem comes from its control after the window is added, and the
        // sample's models are attached to that item.
        var item = ((ISampleControl)sampleControl).ProjectItem;

        foreach (var model in sample.Elements ("Model")) {
          ReadModel (model, item);
        }
      }
    }

    /// <summary>
    /// Writes a Models element for OtherItems and then a Samples element, each Sample nesting its
    /// Model elements, which is the shape ReadXml expects.
    /// </summary>
    public void WriteXml (XmlWriter writer) {
      writer.WriteStartElement ("Models");
      foreach (var model in OtherItems.Models.Items) {
        writer.WriteStartElement ("Model");
        SaveItem (writer, model);
        writer.WriteEndElement ();
      }
      writer.WriteEndElement ();

      writer.WriteStartElement ("Samples");
      foreach (SampleProjectItem sample in Samples) {
        writer.WriteStartElement ("Sample");
        SaveItem (writer, sample);
        foreach (var model in sample.Models.Items) {
          writer.WriteStartElement ("Model");
          SaveItem (writer, model);
          writer.WriteEndElement ();
        }
        writer.WriteEndElement ();
      }
      writer.WriteEndElement ();
    }

    /// <summary>
    /// Restores one model element under sampleItem. A root element named RVariate is opened as a
    /// continuous random variate. Any other file is tried as a semiparametric model first and, if
    /// that returns null, as a parametric model.
    /// </summary>
    static void ReadModel (XElement element, SampleProjectItem sampleItem) {
      if (element.Attribute ("File") == null) return;
      var fileName = element.Attribute ("File").Value;

      WindowControl control;

      if (XElement.Load (fileName).Name.LocalName == "RVariate") {
        var distribution = (RVContinuous) RVariate.Open (fileName);
        control = new RVariateControl (distribution, sampleItem, fileName);
      }
      else {
        SemiparametricModel model = SemiparametricModel.Open (fileName);
        if (model == null)
          model = ParametricModel.Open (fileName);
        control = new ModelControl (model, sampleItem, fileName);
      }
      control.AddToProject (sampleItem);
    }

    /// <summary>
    /// An item not yet saved triggers its Save As dialog first. If the file name is still null
    /// afterwards, the element is written with no attributes.
    /// </summary>
    static void SaveItem (XmlWriter writer, ProjectItem item) {
      if (item.Control.FileName == null)
        item.Control.SaveAs ();

      if (item.Control.FileName != null) {
        writer.WriteStartAttribute ("Name");
        writer.WriteValue (item.Name);
        writer.WriteEndAttribute ();
        writer.WriteStartAttribute ("File");
        writer.WriteValue (item.Control.FileName);
        writer.WriteEndAttribute ();
      }
    }
    #endregion
  }
}
