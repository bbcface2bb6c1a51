/*
 * Checks WizardControl navigation with a two-page factory whose pages record each WizLeavingPage
 * call and answer it with their Agree field. Each test builds a new factory and control through
 * Start, which collects into a caller's list every button that OnWizardQuit reports. The test then
 * clicks Next, Back or Cancel and checks the current page, the recorded leave calls and the quits.
 */
using System.Collections.Generic;
using Syvetix.WizardControl;
using Syvetix.WizardControl.WizardFactories;
using Xunit;

namespace StandAloneFiler.Tests
{
    public class WizardControlTests
    {
        private class TestState : WizardState
        {
        }

        private class TestPage : WizardPage
        {
            /// <summary>
            /// Agree is the answer that WizLeavingPage returns. Left records each direction the
            /// page was asked about, so tests can see whether and how often the control consulted
            /// the page.
            /// </summary>
            public bool Agree = true;
            public List<NavigationDirection> Left = new List<NavigationDirection>();

            public TestPage(string name)
            {
                this.Name = name;
            }

            public override bool WizLeavingPage(NavigationDirection nd)
            {
                this.Left.Add(nd);
                return this.Agree;
            }
        }

        private class TwoPageFactory : DefaultWizardFactory
        {
            public TestPage First = new TestPage("First");
            public TestPage Second = new TestPage("Second");

            public TwoPageFactory() : base(new TestState())
            {
            }

            public override WizardPage GetFirst()
            {
                return this.First;
            }

            public override WizardPage GetNext(string id)
            {
                // Returning null after Second makes it the last page, and
                // NextOnTheLastPageFinishes depends on that to get Finish.
                return id == "First" ? this.Second : null;
            }
        }

        private static WizardControl Start(TwoPageFactory factory, List<WizardButton> quits)
        {
            WizardControl wizard = new WizardControl();
            // The handler is registered before Init, and the list keeps the reported buttons in
            // order.
            wizard.OnWizardQuit += (sender, lastButton) => quits.Add(lastButton);
            wizard.Init(factory);
            return wizard;
        }

        [Fact]
        public void NextMovesOnOnlyWhenThePageAgrees()
        {
            TwoPageFactory factory = new TwoPageFactory();
            WizardControl wizard = Start(factory, new List<WizardButton>());

            factory.First.Agree = false;
            wizard.ClickNextButton();
            Assert.Same(factory.First, wizard.CurrentPage);

            factory.First.Agree = true;
            wizard.ClickNextButton();
            Assert.Same(factory.Second, wizard.CurrentPage);
        }

        [Fact]
        public void BackReturnsAndAsksOnlyPagesThatWantToBeTold()
        {
            TwoPageFactory factory = new TwoPageFactory();
            WizardControl wizard = Start(factory, new List<WizardButton>());
            wizard.ClickNextButton();

            // A refusal does not stop Back here, and Left stays empty: a page without
            // NotifyOnBackwards is not asked.
            factory.Second.Agree = false;
            wizard.ClickBackButton();
            Assert.Same(factory.First, wizard.CurrentPage);
            Assert.Empty(factory.Second.Left);

            wizard.ClickNextButton();
            // Once NotifyOnBackwards is set, the page is asked with Previous, and its false answer
            // keeps it current.
            factory.Second.NotifyOnBackwards = true;
            wizard.ClickBackButton();
            Assert.Same(factory.Second, wizard.CurrentPage);
            Assert.Equal(NavigationDirection.Previous, Assert.Single(factory.Second.Left));
        }

        [Fact]
        public void PagesGetTheFactoryState()
        {
            TwoPageFactory factory = new TwoPageFactory();
            WizardControl wizard = Start(factory, new List<WizardButton>());
            TestState replaced = new TestState();
            // The state is replaced after Init, and Second still receives the replacement on Next.
            factory.SetState(replaced);
            wizard.ClickNextButton();

            Assert.Same(replaced, factory.Second.State);
            Assert.Same(wizard, factory.Second.WizardControl);
        }

        [Fact]
        public void NextOnTheLastPageFinishes()
        {
            TwoPageFactory factory = new TwoPageFactory();
            List<WizardButton> quits = new List<WizardButton>();
            WizardControl wizard = Start(factory, quits);
            wizard.ClickNextButton();

            factory.Second.Agree = false;
            // Second's refusal blocks the finish, so no quit is reported.
            wizard.ClickNextButton();
            Assert.Empty(quits);

            factory.Second.Agree = true;
            wizard.ClickNextButton();
            Assert.Equal(WizardButton.Finish, Assert.Single(quits));
        }

        [Fact]
        public void CancelQuits()
        {
            TwoPageFactory factory = new TwoPageFactory();
            List<WizardButton> quits = new List<WizardButton>();
            WizardControl wizard = Start(factory, quits);

            wizard.ClickCancelButton();
            Assert.Equal(WizardButton.Cancel, Assert.Single(quits));
            // With AllowQuit at its default, Cancel quits without asking the page.
            Assert.Empty(factory.First.Left);
        }

        [Fact]
        public void WithoutAllowQuitOnlyAPageThatListsCancelCanQuitAndItIsAsked()
        {
            TwoPageFactory factory = new TwoPageFactory();
            List<WizardButton> quits = new List<WizardButton>();
            WizardControl wizard = Start(factory, quits);
            wizard.AllowQuit = false;

            wizard.ClickCancelButton();
            Assert.Empty(quits);

            // With AllowQuit false, Cancel acts only once the page lists Cancel in DisplayButtons,
            // and the page's Agree answer then decides.
            factory.First.DisplayButtons = new WizardButton[] { WizardButton.Cancel };
            factory.First.Agree = false;
            wizard.ClickCancelButton();
            Assert.Empty(quits);

            factory.First.Agree = true;
            wizard.ClickCancelButton();
            Assert.Equal(WizardButton.Cancel, Assert.Single(quits));
        }
    }
}
