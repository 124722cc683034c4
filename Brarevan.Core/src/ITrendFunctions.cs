using Brarevan.LinearAlgebra;

namespace Brarevan.Core
{
   /// <summary>
   /// Contract for a parametric family f(t; alpha), supplying its value and its first and second
   /// derivatives with respect to the weights.
   /// </summary>
   public interface ITrendFunctions
   {
      /// <summary>
      /// Возвращает истину, если в множестве функций есть константа, 
      /// или ложь, если её там нет.
      /// </summary>
      bool IsHaveFreeTerm { get; }
     
     
      /// <summary>
      /// Возвращает имя 
      /// </summary>
      string Name
      { get; }

      /// <summary>
      /// Возвращает значение линейной комбинации функций
      /// в точке t с весами alpha.
      /// </summary>
      /// <param name="t">скалярный параметр.</param>
      /// <param name="alpha">Вектор весов.</param>
      /// <returns>Значение функции.</returns>
      double F(double t, Vector alpha);

      /// <summary>
      /// Возвращает значение производной по alpha_i.
      /// </summary>
      /// <param name="number">номер параметра alpha_i.</param>
      /// <param name="t">скалярный параметр.</param>
      /// <param name="alpha">Вектор весов.</param>
      /// <returns>Производная.</returns>
      double dF(int number, double t, Vector alpha);

      /// <summary>
      /// Возвращает значение второй производной 
      /// по alpha_i и alpha_j.
      /// </summary>
      /// <param name="number1">Номер параметра alpha_i</param>
      /// <param name="number2">Номер параметра alpha_j.</param>
      /// <param name="t">>скалярный параметр.</param>
      /// <param name="alpha">Вектор весов.</param>
      /// <returns>Вторая производная.</returns>
      double ddF(int number1,int number2,double t,Vector alpha);
   }
}
