/*
 * Label carried by operators; StepData joins the ToString of every tag on a node into a MathJax
 * \class name. With a variable id set, ToString gives UUID, then id, then side, the same shape as
 * the names StepData.GetClasses builds, e.g. "u" + "1" + "Left" gives "u1Left".
 */
using System;
using System.Security.Principal;

namespace BooleanAlgebra.Operators
{
    [Serializable]
    public class Tag
    {
        public enum EquationSide
        {
            Left,
            Right,
        }

        public string UUID { get; set; }

        public string IdentifiedVariable { get; set; }

        public string IdentifiedVariableUUID { get; set; }

        public EquationSide Side { get; set; }

        public Tag(string UUID, string IdentifiedVariable, string IdentifiedVariableUUID, EquationSide Side)
        {
            this.UUID = UUID;
            this.IdentifiedVariable = IdentifiedVariable;
            this.IdentifiedVariableUUID = IdentifiedVariableUUID;
            this.Side = Side;
        }

        public Tag(string UUID)
        {
            this.UUID = UUID;
        }

        public Tag Copy()
        {
            return new(UUID, IdentifiedVariable, IdentifiedVariableUUID, Side);
        }

        public override string ToString()
        {
            // A tag made with only a UUID renders as that UUID alone.
            if (IdentifiedVariableUUID == null)
                return UUID;
            return UUID + IdentifiedVariableUUID + Side.ToString();
        }
    }
}
