/*
 * Evaluates an infix arithmetic string made of + - * /, parentheses, numbers and named variables.
 * On the first Value read, an operator stack turns the text into a postfix list, and that list is
 * kept. Each read then evaluates the list with a second stack. Variables must be added by name
 * before that first read, because a variable added later never reaches the kept list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brarevan.Optimization
{
    public class RegularExpressionTree : IValue
    {
        private readonly string _expression;
        private readonly Dictionary<string, Expression> _variables;

        /// <summary>
        /// Stays null until a parse succeeds, then every read reuses it.
        /// </summary>
        private List<Expression> _ppn;

        public RegularExpressionTree(string expression)
        {
            _expression = expression;
            _variables = new Dictionary<string, Expression>();
            _ppn = null;
        }

        /// <summary>
        /// A duplicate name returns false and leaves the first Expression in place.
        /// </summary>
        public bool AddVariable(string name, Expression variable)
        {
            if (_variables.ContainsKey(name))
            {
                return false;
            }
            _variables.Add(name, variable);
            return true;
        }

        private void CreatePpn()
        {
            string token = "";
            Expression variable;
            Expression top;
            Expression oper;

            var stack = new Stack<Expression>();
            _ppn = new List<Expression>();

            // Any character other than the four operators, the parentheses and space is added to
            // token. Each of those delimiters first flushes the token to the output.
            for (int i = 0; i < _expression.Length; i++)
            {
                switch (_expression[i])
                {
                    case '+':
                    case '-':
                    case '*':
                    case '/':
                    case '(':
                    case ')':
                    case ' ':
                        break;
                    default:
                        token += _expression[i];
                        continue;
                }

                // A minus at the start or right after "(" is a sign, not an operator: "-2*3" reads
                // the token "-2".
                if ((_expression[i] == '-') && ((i == 0) || (_expression[i - 1] == '(')))
                {
                    token += _expression[i];
                    continue;
                }

                if (token != "")
                {
                    // A token that matches a variable name is used as that variable. Any other
                    // token must parse as a number, with a dot or a comma before its fraction.
                    if (_variables.TryGetValue(token, out variable))
                    {
                        _ppn.Add(variable);
                    }
                    else
                    {
                        // Commas become dots and the invariant culture is used, so "1,5" and "1.5"
                        // both give 1.5. Any other text throws FormatException.
                        _ppn.Add(new Expression(System.Convert.ToDouble(token.Replace(',', '.'), CultureInfo.InvariantCulture)));
                    }
                }

                token = "";

                switch (_expression[i])
                {
                    case ' ':
                        break;
                    case '(':
                        stack.Push(new Expression(_expression[i]));
                        break;
                    case ')':
                        // Operators move to the output up to the matching "(", which is dropped.
                        // If no "(" is on the stack, Pop throws InvalidOperationException.
                        top = stack.Pop();
                        while (top.Name != "(")
                        {
                            _ppn.Add(top);
                            top = stack.Pop();
                        }
                        break;
                    default:
                        oper = new Expression(_expression[i]);
                        
                        if (stack.Count != 0)
                        {
                            // Stack entries whose Value is at least the new operator's Value go to
                            // the output first. Equal Values are popped too, so operators of equal
                            // rank apply left to right.
                            do
                            {
                                top = stack.Peek();
                                if (oper.Value <= top.Value) _ppn.Add(stack.Pop());
                                else break;
                            }
                            while (stack.Count != 0);
                        }

                        stack.Push(oper);
                        break;
                }
            }

            // The loop flushes a token only at a delimiter, so a trailing token is added here.
            if (token != "")
            {
                if (_variables.TryGetValue(token, out variable))
                {
                    _ppn.Add(variable);
                }
                else
                {
                    _ppn.Add(new Expression(System.Convert.ToDouble(token.Replace(',', '.'), CultureInfo.InvariantCulture)));
                }
            }

            // The remaining operators follow in pop order.
            while (stack.Count != 0)
            {
                _ppn.Add(stack.Pop());
            }
        }

        public double Value
        {
            get
            {
                if (_ppn == null)
                {
                    // A parse that fails is not kept, so the next read parses again.
                    try
                    {
                        CreatePpn();
                    }
                    catch
                    {
                        _ppn = null;
                        throw;
                    }
                }

                double result = 0;
                var stack = new Stack<Expression>();
                
                // Operands are pushed, and an operator pops two, the right one first. Example:
                // "8-2" becomes 8 2 -, which pops 2 and then 8 and gives 8 − 2 = 6.
                foreach (var value in _ppn)
                {
                    if (value.Type == ExpressionType.Operation)
                    {
                        Expression operand2 = stack.Pop(), operand1 = stack.Pop();
                        switch (value.Name)
                        {
                            case "+":
                                result = operand1.Value + operand2.Value;
                                break;
                            case "-":
                                result = operand1.Value - operand2.Value;
                                break;
                            case "*":
                                result = operand1.Value*operand2.Value;
                                break;
                            case "/":
                                result = operand1.Value/operand2.Value;
                                break;
                        }
                        // The result is pushed back as a constant Expression for the next
                        // operator.
                        stack.Push(new Expression(result));
                    }
                    else
                    {
                        stack.Push(value);
                    }
                }
                // An empty expression leaves nothing to pop, so Pop throws
                // InvalidOperationException.
                return stack.Pop().Value;
            }
        }
    }
}
