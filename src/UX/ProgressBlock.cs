/*
 * Draws a segmented progress bar made of Separate child blocks that share the width equally. Each
 * block's opacity shows how much of Value it covers. Setting Value or Separate clears and rebuilds
 * every block. UXML sets Value first and then Separate, with defaults of 50 and 5. Each block
 * always stands for ten units, so Value is not scaled to the number of blocks.
 */
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    public class ProgressBlock : VisualElement
    {
        private int value;
        private int separate;
        public ProgressBlock()
        {
        }
        public int Value
        {
            get => value;
            set
            {
                this.value = value;
                Rebuild();
            }
        }
        public int Separate
        {
            get => separate;
            set
            {
                separate = value;
                Rebuild();
            }
        }

        /// <summary>
        /// A Separate of zero or less leaves the element with no blocks.
        /// </summary>
        void Rebuild()
        {
            Clear();

            // Block i is full when i*10 is below Value, half when (i-1)*10 is, else empty, e.g.
            // Value 50 with 5 blocks gives 1 to 4 full and 5 half.
            for (int i = 1; i <= Separate; i++)
            {
                var block = this.Create<VisualElement>();
                block.style.flexGrow = 1;
                // The test is strict, so Value 10 leaves block 1 only half lit: 1*10 < 10 fails,
                // while 0*10 < 10 holds.
                if (i * 10 < Value)
                {
                    block.style.opacity = 1f;
                }
                else if ((i - 1) * 10 < Value)
                {
                    block.style.opacity = 0.5f;
                }
                else
                {
                    // A block at opacity 0 is invisible but still takes its share of the width.
                    block.style.opacity = 0f;
                }
            }
        }

        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            readonly UxmlIntAttributeDescription m_ValueAttribute = new()
            {
                name = nameof(Value),
                defaultValue = 50
            };
            readonly UxmlIntAttributeDescription m_SeparateAttribute = new()
            {
                name = nameof(Separate),
                defaultValue = 5
            };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var progressBlock = (ProgressBlock)ve;

                // Value is set before Separate, so the first rebuild runs with Separate still 0
                // and draws nothing. The rebuild after Separate is set then draws the blocks.
                progressBlock.Value = m_ValueAttribute.GetValueFromBag(bag, cc);
                progressBlock.Separate = m_SeparateAttribute.GetValueFromBag(bag, cc);
            }
        }
        public new class UxmlFactory : UxmlFactory<ProgressBlock, UxmlTraits> { }
    }

}
