/*
 * Tests the field components UXTextField, CustomTextField, UXToggle and CustomButton. Each test
 * attaches a component as a child named after its element and runs one frame so the component
 * binds to that element. It then changes the element's value directly, the way a user would.
 * Listeners append strings to the shared events list, and the asserts check both which events
 * fired and their order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace ElvaTro.UX.Tests
{
    public class FieldTests : SceneTest
    {
        private readonly List<string> events = new();

        [Fact]
        public void TextFieldForwardsTypedValuesAndSetsTranslations()
        {
            var field = Child<UXTextField>(Document("<TextField name='text'/>"), "text");
            // A single translation pair, used by Set below.
            field.translateSO = new TranslateSO { pairs = { new TranslateSO.Pair { key = "hello", text = "你好" } } };
            field.onValueChanged.AddListener(events.Add);
            Host.Step();
            field.visualElement.value = "typed";
            Assert.Equal(new[] { "typed" }, events);

            // Set looks the text up as a key: "hello" gives "你好", an unknown key is shown
            // unchanged, and with no TranslateSO the key itself is shown.
            field.Set("hello");
            Assert.Equal("你好", ((IProvider<string>)field).Get());
            field.Set("other");
            Assert.Equal("other", field.visualElement.value);
            field.translateSO = null;
            field.Set("hello");
            Assert.Equal("hello", field.visualElement.value);
        }

        [Fact]
        public void CustomTextFieldForwardsOnlyValuesMatchingItsRegex()
        {
            // Dotted element names are used as type names as given. The 'digits' field only
            // accepts digits, while 'any' has no Regex attribute.
            var document = Document("<ElvaTro.UX.CustomTextField name='digits' Regex='^[0-9]+$'/><ElvaTro.UX.CustomTextField name='any'/>");
            var field = Child<UXTextField>(document, "digits");
            field.onValueChanged.AddListener(events.Add);
            Child<UXTextField>(document, "any").onValueChanged.AddListener(events.Add);
            Host.Step();
            // The error class is set on the inner input element, not on the TextField itself.
            var input = field.visualElement.Q("unity-text-input");

            field.visualElement.value = "12";
            // "1a" fails the pattern, so it is not forwarded and the input is marked with the
            // error class. The valid "3" clears the mark.
            field.visualElement.value = "1a";
            Assert.True(input.ClassListContains(CustomTextField.errorUssName));
            field.visualElement.value = "3";
            Assert.False(input.ClassListContains(CustomTextField.errorUssName));
            // With no Regex, any text is forwarded, including "x?".
            document.rootVisualElement.Q<TextField>("any").value = "x?";
            Assert.Equal(new[] { "12", "3", "x?" }, events);
        }

        [Fact]
        public void ToggleRaisesOnToggleThenCheckedOrDecheckAndSetRaisesOnToggleAlone()
        {
            var toggle = Child<UXToggle>(Document("<Toggle name='toggle'/>"), "toggle");
            toggle.onToggle.AddListener(v => events.Add("toggle " + v));
            toggle.onChecked.AddListener(() => events.Add("checked"));
            toggle.onDecheck.AddListener(() => events.Add("decheck"));
            Host.Step();
            // A user change raises onToggle first and then onChecked or onDecheck to match the new
            // value.
            toggle.visualElement.value = true;
            toggle.visualElement.value = false;
            // Set raises onToggle alone, which is why the event list ends with "toggle True" and
            // no "checked".
            toggle.Set(true);
            Assert.True(toggle.Get());
            Assert.Equal(new[] { "toggle True", "checked", "toggle False", "decheck", "toggle True" }, events);
        }

        [Fact]
        public void CustomButtonFromUxmlKeepsItsAttributesAndClicks()
        {
            // The clone's first child is the button itself. Its name and text come from the UXML
            // attributes.
            var button = Assert.IsType<CustomButton>(Asset("<ElvaTro.UX.CustomButton name='ok' text='OK'/>").CloneTree()[0]);
            Assert.Equal("ok", button.name);
            Assert.Equal("OK", button.text);
            button.clicked += () => events.Add("clicked");
            button.Click();
            Assert.Equal(new[] { "clicked" }, events);
        }
    }
}
