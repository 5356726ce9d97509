/*
 * Models help content as a named group that holds an observable list of question-and-answer
 * entries. Assigning Questions replaces the whole list and notifies bindings. Items added to or
 * removed from the current list notify through ObservableCollection itself. Questions stays null
 * until something assigns it, so code that adds items must create the list first.
 */
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace MotorManagerPage.Model
{
    public class HelpQuestion : BindableBase
    {
        private int _ID;
        public int ID
        {
            get => _ID;
            set => SetProperty(ref _ID, value);
        }

        private string _SortName;
        public string SortName
        {
            get => _SortName;
            set => SetProperty(ref _SortName, value);
        }

        private ObservableCollection<FAQ> _Questions;
        public ObservableCollection<FAQ> Questions
        {
            get => _Questions;
            set => SetProperty(ref _Questions, value);
        }
    }

    public class FAQ : BindableBase
    {
        private int _ID;
        public int ID
        {
            get => _ID;
            set => SetProperty(ref _ID, value);
        }

        private string _Question;
        public string Question
        {
            get => _Question;
            set => SetProperty(ref _Question, value);
        }

        private string _Answer;
        public string Answer
        {
            get => _Answer;
            set => SetProperty(ref _Answer, value);
        }
    }
}
