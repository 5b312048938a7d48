/*
 * Holds a single static ListView shared through the class across the program.
 */
using System.Windows;
using System.Windows.Controls;

namespace Belsavia
{
    class Cloud
    {
        public static ListView ListMsg = new ListView();
    }
}
