/*
 * A fluent case matcher over one non-null value. With adds predicate and handler pairs in order,
 * Default sets a fallback, and Complete runs the first handler whose predicate holds. If no
 * predicate holds, Complete runs the fallback, and with no fallback it throws
 * IncompletePatternMatchException. The first class runs actions for side effects. The second has
 * the same flow but returns the handler's result of type U.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Functional
{
    public sealed class PatternMatch<T>
    {
        private readonly T _value;

        /// <summary>
        /// Kept in registration order; on Complete, an earlier case wins over a later one that also
        /// matches.
        /// </summary>
        private List<KeyValuePair<Func<T, bool>, Action<T>>> _case_list;

        private Action<T> _default_action;

        internal PatternMatch(T value)
        {
            // For value-type T this comparison is false, so only null references are rejected.
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            _value = value;
            _case_list = new List<KeyValuePair<Func<T, bool>, Action<T>>>();
            _default_action = null;
        }

        public PatternMatch<T> With(Func<T, bool> func, Action<T> action)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            _case_list.Add(new KeyValuePair<Func<T, bool>, Action<T>>(func, action));
            return this;
        }

        /// <summary>
        /// A later Default call replaces the earlier fallback rather than adding one.
        /// </summary>
        public PatternMatch<T> Default(Action<T> action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            _default_action = action;
            return this;
        }

        public void Complete()
        {
            var action_enumerable = _case_list
                       .Where(kvp => kvp.Key(_value));

            // Any stops at the first true predicate, but ToList then runs the predicates again
            // over the whole list. A predicate can therefore be called more than once.
            if (action_enumerable.Any())
            {
                action_enumerable.ToList().FirstOrDefault().Value(_value);
                return;
            }
            // The fallback is used only when no registered predicate matched.
            if (_default_action != null)
            {
                _default_action(_value);
                return;
            }
            throw new IncompletePatternMatchException("Incomplete Pattern Match");
        }
    }

    public sealed class PatternMatch<T, U>
    {
        private readonly T _value;

        private List<KeyValuePair<Func<T, bool>, Func<T, U>>> _case_list;

        private Func<T, U> _default_action;

        internal PatternMatch(T value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            _value = value;
            _case_list = new List<KeyValuePair<Func<T, bool>, Func<T, U>>>();
            _default_action = null;
        }

        public PatternMatch<T, U> With(Func<T, bool> func, Func<T, U> action)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            _case_list.Add(new KeyValuePair<Func<T, bool>, Func<T, U>>(func, action));
            return this;
        }

        /// <summary>
        /// As in the action version, a later call replaces the earlier fallback.
        /// </summary>
        public PatternMatch<T, U> Default(Func<T, U> action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            _default_action = action;
            return this;
        }

        public U Complete()
        {
            var action_enumerable = _case_list
                       .Where(kvp => kvp.Key(_value));

            // First matching case in registration order supplies the result; predicates may be
            // evaluated twice here too.
            if (action_enumerable.Any())
            {
                return action_enumerable.ToList().FirstOrDefault().Value(_value);
            }

            else if (_default_action != null)
            {
                return _default_action(_value);
            }

            throw new IncompletePatternMatchException("Incomplete Pattern Match");
        }
    }
}
