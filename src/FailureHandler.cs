/*
 * Acts as a Revit failure preprocessor that deletes warnings and rolls the transaction back on the
 * first error. It keeps that error's text and sets a flag for the caller to read afterwards.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace VELROLIO.Utils
{
    public class FailureHandler : IFailuresPreprocessor
    {
        private string _failureMessage;
        private bool _hasError = false;
        public string FailureMessage
        {
            get { return _failureMessage; }
            set { _failureMessage = value; }
        }

        public bool HasError
        {
            get { return _hasError; }
            set { _hasError = value; }
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            IList<FailureMessageAccessor> messages = failuresAccessor.GetFailureMessages();
            if (messages.Count == 0)
                return FailureProcessingResult.Continue;

            foreach (FailureMessageAccessor msg in messages)
            {
                // Messages are checked in order. Warnings before the first error are already
                // deleted, and later messages are never visited once rollback is returned.
                if (msg.GetSeverity() == FailureSeverity.Error)
                {
                    _failureMessage = msg.GetDescriptionText();
                    _hasError = true;
                    return FailureProcessingResult.ProceedWithRollBack;
                }
                else if (msg.GetSeverity() == FailureSeverity.Warning)
                {
                    failuresAccessor.DeleteWarning(msg);
                }
            }
            // This is reached only when no error was found, and HasError then keeps its previous
            // value.
            return FailureProcessingResult.Continue;
        }
    }
}
