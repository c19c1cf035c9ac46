// Stand-in for Revit's API, RevitServices and Dynamo's Revit.Elements: plain data that the host
// (here the example program) sets. No Revit runs here.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string Username { get; set; }
    }
}

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        public ApplicationServices.Application Application { get; set; }
    }
}

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    /// <summary>A placement: an origin and the X and Y axes (Z is X cross Y).</summary>
    public class Transform
    {
        public Transform(XYZ origin, XYZ basisX, XYZ basisY) { Origin = origin; BasisX = basisX; BasisY = basisY; }
        public XYZ Origin { get; }
        public XYZ BasisX { get; }
        public XYZ BasisY { get; }
    }

    public class Document
    {
        public string PathName { get; set; }
        /// <summary>The shared coordinates' total transform; null when the document sets none.</summary>
        public Transform TotalTransform { get; set; }
    }
}

namespace RevitServices.Persistence
{
    public class DocumentManager
    {
        public static DocumentManager Instance { get; } = new DocumentManager();
        public UIApplication CurrentUIApplication { get; set; }
        public Document CurrentDBDocument { get; set; }
    }
}

namespace Revit.Elements
{
    public class Element
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        /// <summary>An element with the parameters its family defines, all unset.</summary>
        protected Element(IEnumerable<string> parameterNames)
        {
            foreach (string name in parameterNames) _parameters[name] = null;
        }

        public Element SetParameterByName(string parameterName, object value)
        {
            if (!_parameters.ContainsKey(parameterName))
                throw new InvalidOperationException($"The element has no parameter named {parameterName}.");
            _parameters[parameterName] = value;
            return this;
        }

        public object GetParameterValueByName(string parameterName) => _parameters[parameterName];
    }

    public class AdaptiveComponent : Element
    {
        public AdaptiveComponent(params string[] parameterNames) : base(parameterNames) { }
    }
}
