using Brarevan.LinearAlgebra;
using Brarevan.RandomGeneratorWrapper;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core
{
    /// <summary>
    /// Интерфейс, представляющий параметры парамерических моделей
    /// </summary>
    public interface IParameters
    {
        /// <summary>
        /// Преобразает параметры в переменные для оптимизатора
        /// </summary>
        void ParametersToOptimizableVariables<T>(Brarevan.Optimization.Optimizator optimizator, Sample<T> sample) where T : Observation, new();

        /// <summary>
        /// Применяет параметры - присваивает им значения из вектора
        /// </summary>
        /// <param name="x">Вектор значений параметров</param>
        void ApplyParameters(Vector x);

        /// <summary>
        /// Преобразует параметры в вектор
        /// </summary>
        Vector ParametersToVector();

        /// <summary>
        /// Возвращает имя параметра по его номеру
        /// </summary>
        string ParameterName(int i);
    }
}
