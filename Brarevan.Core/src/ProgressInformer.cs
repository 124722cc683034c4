/*
 * Reports the progress, status, results and cancellation of a long operation through events, so
 * that any front end can subscribe. Callers report an iteration number, which is turned into a
 * percentage of MaxIteration, and the state-change methods raise an event only when the value
 * actually changes. A child informer built with a parent maps its own 0–100 percentage into the
 * parent's current iteration slot, and it stops when the parent is canceled, so nested operations
 * add up to one overall figure. Cancellation sets a flag that stays readable through
 * CancelOperation.
 */
using System;

namespace Brarevan.Core
{
    //Предназначен для передачи информации о процессе через делегаты, что позволяет получать эту информацию из консоли, библиотеки, формы и т.д.
    public sealed class ProgressInformer
    {
        private int _percent;
        private int _iteration;
        private int _maxIteration;
        private string _text;
        public int MaxIteration
        {
            get { return _maxIteration; }
            // Values below 1 are raised to 1, so the divisions by MaxIteration never divide by
            // zero.
            set
            {
                if (value < 1) value = 1;
                _maxIteration = value;
            }
        }
        public bool CancelOperation { get; private set; }

        /// <summary>
        /// The parent's progress becomes (parent iteration × 100 + child percent) / parent
        /// MaxIteration; for example, a parent at iteration 2 of 4 with a child at 50 reports 62.
        /// </summary>
        public ProgressInformer(ProgressInformer parentInformer = null)
        {
            // Sets a valid divisor before the caller sets the real iteration count.
            MaxIteration = 1;

            //Регистрирует в родительском варианте прогресса событие изменения процента выполнения
            if (parentInformer != null)
            {
                //При этом, чтобы обновить прогресс всей операции, алгоритмическому классу требуется всего лишь изменить прогресс своего итерирования
                ProgressChanged += (sender, e) => parentInformer.ChangePercent((parentInformer._iteration * 100 + e.Argument) / parentInformer.MaxIteration);
                // Cancellation only travels down from parent to child; stopping a child does not
                // cancel its parent.
                parentInformer.Canceled += (sender, e) => StopOperation();
            }
        }
        public void ChangeIteration(int iteration)
        {
            // A repeated iteration number is ignored, so it raises no event.
            if (_iteration == iteration) return;

            _iteration = iteration;
            // Integer division clamped to 0–100; for example, iteration 3 of 8 gives 37.
            var percent = MaxIteration != 0 ? iteration * 100 / MaxIteration : 0;

            if (percent < 0) percent = 0;
            if (percent > 100) percent = 100;

            ChangePercent(percent);
        }
        private void ChangePercent(int percent)
        {
            // Only a new percentage raises ProgressChanged, which also keeps a parent from being
            // updated with unchanged values.
            if (_percent == percent) return;

            _percent = percent;
            InformerEventArgs<int> e = new InformerEventArgs<int>(_percent);
            OnProgressChanged(e);
        }
        public void ChangeStatus(string text)
        {
            // String equality compares content, so setting the same status text again raises no
            // event.
            if (_text == text) return;

            _text = text;
            InformerEventArgs<string> e = new InformerEventArgs<string>(_text);
            OnStatusChanged(e);
        }
        /// <summary>
        /// Unlike progress and status, result and table methods always raise their event, even when
        /// the value repeats.
        /// </summary>
        public void AddResultHeader(string header)
        {
            InformerEventArgs<string> e = new InformerEventArgs<string>(header);
            OnResultHeaderAdded(e);
        }
        public void AddResult(string result)
        {
            InformerEventArgs<string> e = new InformerEventArgs<string>(result);
            OnResultAdded(e);
        }
        public void AddTableHeader(params string[] header)
        {
            InformerEventArgs<string[]> e = new InformerEventArgs<string[]>(header);
            OnTableHeaderAdded(e);
        }
        public void AddTableRow(params string[] row)
        {
            InformerEventArgs<string[]> e = new InformerEventArgs<string[]>(row);
            OnTableRowAdded(e);
        }
        public void StopOperation()
        {
            // The flag is never reset, so an informer stays canceled once it has been stopped.
            CancelOperation = true;
            EventArgs e = new EventArgs();
            OnCanceled(e);
        }

        /// <summary>
        /// Carries a single value of any type to the event handlers.
        /// </summary>
        public class InformerEventArgs<T> : EventArgs
        {
            public T Argument { get; private set; }

            public InformerEventArgs(T argument)
            {
                Argument = argument;
            }
        }

        //Изменение процента выполнения операции
        public event EventHandler<InformerEventArgs<int>> ProgressChanged;
        //Установка текста операции
        public event EventHandler<InformerEventArgs<string>> StatusChanged;
        //Добавление заголовка результата операции
        public event EventHandler<InformerEventArgs<string>> ResultHeaderAdded;
        //Добавление результата операции
        public event EventHandler<InformerEventArgs<string>> ResultAdded;
        //Добавление заголовков колонок таблицы результата операции
        public event EventHandler<InformerEventArgs<string[]>> TableHeaderAdded;
        //Добавление строки таблицы результата операции
        public event EventHandler<InformerEventArgs<string[]>> TableRowAdded;
        //Отмена операции пользователем
        public event EventHandler Canceled;

        private void OnProgressChanged(InformerEventArgs<int> e)
        {
            // An event with no subscribers is null, so each raiser checks for null before
            // invoking.
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
            }
        }
        private void OnStatusChanged(InformerEventArgs<string> e)
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, e);
            }
        }
        /// <summary>
        /// This raiser is public, unlike most of the others, so outside code can raise it with
        /// prepared arguments.
        /// </summary>
        public void OnResultHeaderAdded(InformerEventArgs<string> e)
        {
            if (ResultHeaderAdded != null)
            {
                ResultHeaderAdded(this, e);
            }
        }
        private void OnResultAdded(InformerEventArgs<string> e)
        {
            if (ResultAdded != null)
            {
                ResultAdded(this, e);
            }
        }
        public void OnTableHeaderAdded(InformerEventArgs<string[]> e)
        {
            if (TableHeaderAdded != null)
            {
                TableHeaderAdded(this, e);
            }
        }
        private void OnTableRowAdded(InformerEventArgs<string[]> e)
        {
            if (TableRowAdded != null)
            {
                TableRowAdded(this, e);
            }
        }
        private void OnCanceled(EventArgs e)
        {
            if (Canceled != null)
            {
                Canceled(this, e);
            }
        }
    }
}
