/*
 * Selects elements with a list of predicates, each built by a factory from a type test or from an
 * element filter. AllowElement needs all of them to pass when ExecuteAll is set, and any one of
 * them otherwise. The factories leave ExecuteAll false, and reference picks are always refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace VELROLIO.Utils
{
    /// <summary>
    /// 按类型或过滤器选择构件
    /// </summary>
    public class SelFilter : ILogicalCombinationFilter
    {
        private readonly List<Func<Element, bool>> rules = new List<Func<Element, bool>>();

        public bool ExecuteAll { get; set; }

        public bool AllowElement(Element elem)
        {
            // With no rules, All gives true and Any gives false, so a filter made from an empty
            // type list admits nothing while ExecuteAll stays false.
            return ExecuteAll ? rules.All(rule => rule(elem)) : rules.Any(rule => rule(elem));
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }

        public static ILogicalCombinationFilter GetElementFilter(Type type)
        {
            return GetElementFilter(new List<Type> { type });
        }

        public static ILogicalCombinationFilter GetElementFilter(List<Type> types)
        {
            SelFilter filter = new SelFilter();
            foreach (Type type in types)
            {
                filter.rules.Add(type.IsInstanceOfType);
            }
            return filter;
        }

        public static ILogicalCombinationFilter GetElementFilter(ElementFilter elementFilter)
        {
            SelFilter filter = new SelFilter();
            filter.rules.Add(elementFilter.PassesFilter);
            return filter;
        }
    }
}
