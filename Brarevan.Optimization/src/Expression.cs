/*
 * Represents a value of one of four kinds, chosen by the constructor: a constant, a wrapped IValue
 * variable, a parsed expression tree, or an operator token. The string constructor rewrites
 * decimal separators to match the current culture before the text goes to RegularExpressionTree.
 * AddVariable binds named variables into that tree, wrapping each as a Variable-kind Expression.
 * Value switches on Type to pick its result.
 */
using System;
using System.Globalization;

namespace Brarevan.Optimization
{
	public class Expression : IValue
	{
		private readonly double _valueConst;
		private readonly IValue _valueVariable;
		private readonly RegularExpressionTree _valueExpression;
		private readonly int _priority;

		public ExpressionType Type { get; private set; }
		public string Name { get; private set; }

		public Expression(double x)
		{
			Type = ExpressionType.Const;
			_valueVariable = null;
			_valueExpression = null;
			_valueConst = x;
		}

		public static implicit operator Expression(double x)
		{
			return new Expression(x);
		}

		private Expression(IValue variable, string name)
		{
			Type = ExpressionType.Variable;
			_valueExpression = null;
			_valueVariable = variable;
			Name = name;
		}

		public Expression(IValue variable) : this(variable, "")
		{ }

		public Expression(string expression)
		{
			Type = ExpressionType.Expression;
			_valueVariable = null;

			// Both ',' and '.' in the input become the culture's separator, so "1.5" and "1,5"
			// read alike; a culture with any other separator throws.
			string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			switch (separator)
			{
				case ".":
					expression = expression.Replace(',', '.');
					break;
				case ",":
					expression = expression.Replace('.', ',');
					break;
				default:
					throw new FormatException(String.Format("Expression(string expression): unknown NumberDecimalSeparator '{0}'", separator));
			}

			_valueExpression = new RegularExpressionTree(expression);
		}

		internal Expression(char operation)
		{
			Type = ExpressionType.Operation;
			_valueVariable = null;
			_valueExpression = null;
			Name = operation.ToString();

			// Ranks '(' at 1, '+' and '-' at 2, '*' and '/' at 3, so '(' sits below every
			// operator.
			switch (operation)
			{
				case '(':
					_priority = 1;
					break;
				case '+':
				case '-':
					_priority = 2;
					break;
				case '*':
				case '/':
					_priority = 3;
					break;
				default:
					throw new ArithmeticException(string.Format("Expression(char operation): unknown operation '{0}'", operation));
			}
		}

		public bool AddVariable(IValue variable, string name)
		{
			// Only expression-kind instances accept variables; every other kind returns false and
			// leaves the tree untouched.
			return Type == ExpressionType.Expression
				? _valueExpression.AddVariable(name, new Expression(variable, name))
				: false;
		}

		public double Value
		{
			get
			{
				switch (Type)
				{
					case ExpressionType.Const:
						return _valueConst;
					case ExpressionType.Variable:
						return _valueVariable.Value;
					case ExpressionType.Expression:
						return _valueExpression.Value;
					case ExpressionType.Operation:
						// An operator token yields its priority, e.g. 3 for '*'.
						return _priority;
					default:
						return Double.NaN;
				}
			}
		}
	}
}
