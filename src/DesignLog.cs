/*
 * Builds a design-log record for a Dynamo graph running in Revit: a GUID, a report file path
 * beside the saved Revit document, and the names of input nodes found in named workspace groups.
 * The same group lookup drives ScriptParameters, ClassificationParameters and
 * WriteClassificationParameters: match a group title exactly, then take that group's input nodes.
 * The last two methods both end with Dynamo.GUID and Dynamo.Script, so their name lists line up. A
 * GUID from GenerateGuid can be passed to both DesignLogFilename and
 * WriteClassificationParameters, so the report file name and the tagged elements carry the same
 * value. The write methods set parameters on each adaptive component and return the elements those
 * writes hand back.
 */
using Autodesk.DesignScript.Runtime;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using Dynamo.Models;
using Dynamo.Applications.Models;
using Dynamo.Applications;
using Dynamo.Graph;
using Dynamo.Graph.Nodes;
using RevitServices.Persistence;
using Autodesk.Revit.ApplicationServices;
using Dynamo.Graph.Annotations;
using Revit.Elements;
using System.Reflection;

namespace DynamoSELLEVEL
{
  public class DesignLog
  {
    /// <summary>
    /// Returns a new random GUID in its standard hyphenated 36-character text form.
    /// </summary>
    public static string GenerateGuid()
    {
      return Guid.NewGuid().ToString();
    }

    public static string DesignLogFilename(string Guid)
    {// build the report file name and make sure its folder exists
      Autodesk.Revit.ApplicationServices.Application Application = DocumentManager.Instance.CurrentUIApplication.Application;
      
      // PathName is the full path of the saved Revit file, and the project name is that file's
      // name without its extension.
      string FileFolder = DocumentManager.Instance.CurrentDBDocument.PathName;
      string ProjectName = Path.GetFileNameWithoutExtension(FileFolder);
      
      // The report folder sits beside the document, so an unsaved document (empty path) has none.
      if (string.IsNullOrEmpty(FileFolder))
        throw new InvalidOperationException("Save the Revit document first: the Script Reports folder is made beside it.");
      // For example, a document at C:\Jobs\Bridge.rvt gives the folder C:\Jobs\Script Reports\
      // with a trailing separator, so the file name can be appended directly below.
      FileFolder = Path.GetDirectoryName(FileFolder) + Path.DirectorySeparatorChar + "Script Reports" + Path.DirectorySeparatorChar;

      if ( ! Directory.Exists(FileFolder) )
        Directory.CreateDirectory(FileFolder);

      // file name style {DynamoScriptName}_{Project Name}_{username}_{yyyyMMdd}_{Guid}.json
      DynamoModel dynamoModel = DynamoRevit.RevitDynamoModel;

      string DynamoFilePath = dynamoModel.CurrentWorkspace.FileName;

      // The date comes from the local clock with no time part, so two runs of the same script by
      // the same user on the same project and day differ only by the GUID.
      var filename = FileFolder + Path.GetFileNameWithoutExtension(DynamoFilePath) + "_" + ProjectName + "_" +
        Application.Username + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + Guid + ".json";

      return filename;
    }

    public static List<string> ScriptParameters(string InputGroup)
    {
      List<string> names = new List<string>();
      DynamoModel dynamoModel = DynamoRevit.RevitDynamoModel;

      // Every group whose title equals InputGroup exactly (case-sensitive) contributes, so two
      // groups with the same title add both sets of names; nodes that are not input nodes are
      // skipped.
      foreach (AnnotationModel group in dynamoModel.CurrentWorkspace.Annotations)
      {
        if (group.AnnotationText.Equals(InputGroup))
        {
          foreach (ModelBase node in group.Nodes)
          {
            NodeModel nodeModel = (NodeModel)node;
            if (nodeModel.IsInputNode)
            {
              names.Add(nodeModel.Name);
            }
          }
        }
      }
      // A title that matches no group yields an empty list.
      return names;
    }

    public static List<string> ClassificationParameters(string ClassificationGroup)
    {
      List<string> names = new List<string>();
      DynamoModel dynamoModel = DynamoRevit.RevitDynamoModel;

      foreach (AnnotationModel group in dynamoModel.CurrentWorkspace.Annotations)
      {
        if (group.AnnotationText.Equals(ClassificationGroup))
        {
          foreach (ModelBase node in group.Nodes)
          {
            NodeModel nodeModel = (NodeModel)node;
            if (nodeModel.IsInputNode)
            {
              names.Add(nodeModel.Name);
            }
          }
        }
      }
      // The two fixed names come last, in the same order that WriteClassificationParameters
      // appends them, so this list matches the names that method writes.
      names.Add("Dynamo.GUID");
      names.Add("Dynamo.Script");
      return names;
    }

    /// <summary>
    /// Each helper emits one JSON member line ending in CRLF: the String forms quote the value, the
    /// Double forms insert it as given, and the Comma forms add the separator needed before a
    /// following member; for example, _jsonStringComma("Name", "A") gives "Name": "A", followed by
    /// a line break.
    /// </summary>
    [IsVisibleInDynamoLibrary(false)]
    private static string _jsonStringComma(string header, string value)
    {
      return string.Format("\"{0}\": \"{1}\",\r\n", header, value);
    }

    [IsVisibleInDynamoLibrary(false)]
    private static string _jsonString(string header, string value)
    {
      return string.Format("\"{0}\": \"{1}\"\r\n", header, value);
    }

    [IsVisibleInDynamoLibrary(false)]
    private static string _jsonDouble(string header, string value)
    { 
      return string.Format("\"{0}\": {1}\r\n", header, value);
    }

    [IsVisibleInDynamoLibrary(false)]
    private static string _jsonDoubleComma(string header, string value)
    {
      return string.Format("\"{0}\": {1},\r\n", header, value);
    }

    /// <summary>
    /// Writes the classification parameters to the created elements.
    /// </summary>
    /// <param name="ClassificationGroup">The name of the element groups containing the classification parameters.</param>
    /// <param name="Guid">GUID for record of all elements created.</param>
    /// <param name="CreatedElements">The created elements.</param>
    /// <returns>List of elements where the parameters were written.</returns>
    public static List<AdaptiveComponent> WriteClassificationParameters(string ClassificationGroup, string Guid, List<AdaptiveComponent> CreatedElements)
    {
      string Filename = DynamoRevit.RevitDynamoModel.CurrentWorkspace.FileName;
      Autodesk.Revit.ApplicationServices.Application Application = DocumentManager.Instance.CurrentUIApplication.Application;

      List<AdaptiveComponent> listCreatedElements = new List<AdaptiveComponent>();

      Filename = Path.GetFileNameWithoutExtension(Filename);

      List<string> names = new List<string>();
      List<string> values = new List<string>();

      foreach (AnnotationModel group in DynamoRevit.RevitDynamoModel.CurrentWorkspace.Annotations)
      {
        if (group.AnnotationText.Equals(ClassificationGroup))
        {
          foreach (ModelBase node in group.Nodes)
          {
            NodeModel nodeModel = (NodeModel)node;
            if (nodeModel.IsInputNode)
            {
              names.Add(nodeModel.Name);
              // The input node's current value is read through its public Value property by
              // reflection and turned into text with ToString, so names and values stay parallel
              // lists that the loop below indexes together.
              PropertyInfo property = nodeModel.GetType().GetProperty("Value");
              string value = property.GetValue(nodeModel).ToString();
              values.Add(value);
            }
          }
        }
      }
      names.Add("Dynamo.GUID");
      values.Add(Guid);
      names.Add("Dynamo.Script");
      values.Add(Filename);
      AdaptiveComponent sendElement = null;
      // With an empty CreatedElements the method returns an empty list.
      if (names.Count > 0 && CreatedElements.Count() > 0)
      {
        foreach (AdaptiveComponent element in CreatedElements)
        {
          // sendElement starts as the element itself and is replaced by the return of each
          // successful write, so the entry added is the result of the last write that succeeded,
          // or the untouched element if every write failed.
          sendElement = element;
          int loop = 0;
          int count = names.Count();
          while (loop < count)
          {
            try
            {
              // A failed write is swallowed, so the other names are still written and the element
              // is still added.
              sendElement = (AdaptiveComponent)element.SetParameterByName(names[loop], values[loop]);
            }
            catch { };
            loop += 1;
          }
          // One entry per element, e.g. 4 elements give 4 entries whatever the number of names.
          listCreatedElements.Add(sendElement);
        }
      }
      
      values = null;
      names = null;

      return listCreatedElements;
    }

    /// <summary>
    /// Writes the C3D classification parameters to the created elements.
    /// </summary>
    /// <param name="c3DDrawing">Name of the drawing has been design for this element.</param>
    /// <param name="AlignmentInfo">Name of the alignment has been design for this element.</param>
    /// <param name="CreatedElements">The created elements.</param>
    /// <returns></returns>
    public static List<AdaptiveComponent> WriteC3DClassificationParameters(string c3DDrawing, string AlignmentInfo, List<AdaptiveComponent> CreatedElements)
    {
      AdaptiveComponent sendElement = null;
      List<AdaptiveComponent> listCreatedElements = new List<AdaptiveComponent>();

      // An empty input list returns an empty list.
      if (CreatedElements.Count() > 0)
      {
        foreach (AdaptiveComponent element in CreatedElements)
        {
          sendElement = element;
          // The two fixed parameter writes are tried separately, so a failing first write does not
          // stop the second.
          try
          {
            sendElement = (AdaptiveComponent)element.SetParameterByName("SELLEVEL.PM.C3DDocument.Name", c3DDrawing);
          }
          catch { };
          try
          {
            sendElement = (AdaptiveComponent)element.SetParameterByName("SELLEVEL.PM.Alignment.Name", AlignmentInfo);
          }
          catch { };
          listCreatedElements.Add(sendElement);
        }
      }
      return listCreatedElements;
    }
  }
}
