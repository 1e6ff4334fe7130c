/*
 * Carries only an optional integer Id that identifies one workflow execution.
 */
using System.ComponentModel.DataAnnotations;
using System.Numerics;

namespace Welrodex.App.Model  
{
    public class WorkflowExecution
    {
        public int? Id { get; set; }
    }
}
