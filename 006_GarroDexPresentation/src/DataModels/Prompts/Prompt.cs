/*
 * Holds a prompt's message, category, input type and modal flag, and gives it value equality: two
 * prompts are equal when all four values match. The hash is built from the same four values, so
 * equal prompts hash alike.
 */
using System;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.DataModels.Prompts
{
    public class Prompt
    {
        #region Constructors
        public Prompt(string message, PromptCategory category, PromptInputType inputType, bool isModal)
        {
            Message = message;
            InputType = inputType;
            Category = category;
            IsModal = isModal;
        }

        /// <summary>
        /// Chains to the full constructor with IsModal set to false.
        /// </summary>
        public Prompt(string message, PromptCategory category, PromptInputType inputType) : this(message, category, inputType, false)
        {
        }

        /// <summary>
        /// Defaults InputType to None as well as IsModal to false.
        /// </summary>
        public Prompt(string message, PromptCategory category) : this(message, category, PromptInputType.None, false)
        {
        }
        #endregion

        #region Properties
        public string Message { get; protected set; }
        public PromptInputType InputType { get; protected set; }
        public PromptCategory Category { get; protected set; }
        public bool IsModal { get; protected set; }
        #endregion

        #region Operator == and Operator !=
        public static bool operator ==(Prompt a, Prompt b)
        {
            // This reference check covers both the same-instance and both-null cases. The object
            // casts below then test for null without calling this operator again, which would
            // recurse.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(Prompt a, Prompt b)
        {
            return !(a == b);
        }
        #endregion

        #region Base Class Overrides
        public override bool Equals(Object obj)
        {
            var other = obj as Prompt;

            // This == is the overloaded operator, which returns true for a null other because
            // ReferenceEquals(null, null) holds.
            if (other == null)
                return false;

            // Message uses ordinal, case-sensitive string equality.
            return (this.Message == other.Message && this.InputType == other.InputType && this.Category == other.Category && this.IsModal == other.IsModal);
        }

        public override int GetHashCode()
        {
            // The anonymous type's hash combines the hashes of the same four members that Equals
            // compares.
            var hashValue = new { Message, InputType, Category, IsModal };
            return hashValue.GetHashCode();
        }
        #endregion
    }
}
