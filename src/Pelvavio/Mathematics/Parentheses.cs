using System.Collections;

namespace Pelvavio.Mathematics {
    /// <summary>
    /// Repräsentiert alle Hilfsmethoden zur Überprüfung der Klammerzeichen in mathematischen Ausdrücken.
    /// </summary>
    public abstract class Parentheses {

        /// <summary>
        /// Überprüft ein Zeichen darauf, ob es ein öffnendes Klammerzeichen ist.
        /// </summary>
        /// <param name="c">Das zu überprüfende Zeichen.</param>
        /// <returns><b>true</b>, wenn das Zeichen <b>c</b> ein öffnendes Klammerzeichen ist, ansonsten <b>false</b>.</returns>
        public static bool IsOpen(char c) {
            switch (c) {
                case '(':
                case '[':
                case '{':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Überprüft ein Zeichen darauf, ob es ein schließendes Klammerzeichen ist.
        /// </summary>
        /// <param name="c">Das zu überprüfende Zeichen.</param>
        /// <returns><b>true</b>, wenn das Zeichen <b>c</b> ein schließendes Klammerzeichen ist, ansonsten <b>false</b>.</returns>
        public static bool IsClosed(char c) {
            switch (c) {
                case ')':
                case ']':
                case '}':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Überprüft zwei Zeichen darauf, ob sie ein passendes Klammerzeichenpaar ergeben.
        /// </summary>
        /// <param name="open">Ein öffnendes Zeichen.</param>
        /// <param name="closed">Ein schließendes Zeichen.</param>
        /// <returns><b>true</b>, wenn <b>open</b> und <b>closed</b> zusammen ein gültiges Klammerzeichenpaar ergeben, ansonsten <b>false</b>.</returns>
        public static bool Match(char open, char closed) {
            if (open == '(' && closed == ')') return true;
            if (open == '[' && closed == ']') return true;
            if (open == '{' && closed == '}') return true;
            return false;
        }

        /// <summary>
        /// Characters that are not brackets are skipped, so an empty string or one without brackets
        /// counts as valid. A null expression throws when its Length is read.
        /// </summary>
        public static bool Valid(string expression) {
            Stack s = new Stack();
            int i;
            char o, c;
            bool v = true;

            for (i = 0; i < expression.Length; i++) {
                c = expression[i];
                if (IsOpen(c)) {
                    // The non-generic Stack boxes each char, so the value must be cast back to
                    // char when popped.
                    s.Push(c);
                }
                else if (IsClosed(c)) {
                    // A closing bracket with nothing open, as in ")(", fails at once. Otherwise
                    // Pop would throw on the empty stack.
                    if (s.Count == 0) {
                        v = false;
                        break;
                    }
                    // Each closing bracket must pair with the most recent unclosed opener. In
                    // "(a[b)]", ')' pops '[' and the expression fails.
                    o = (char)s.Pop();
                    if (!Match(o, c)) {
                        v = false;
                        break;
                    }
                }
            }

            // Any opening bracket still on the stack was never closed, so "(a+b" is rejected here.
            // After an early break this leaves the result false either way.
            if (s.Count != 0) v = false;

            return v;
        }

    }   // Parentheses
}   // Pelvavio.Mathematics
