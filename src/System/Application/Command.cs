/*
 * Holds a command's handler, its candidate parameter strings and a flag for multiple arguments.
 */
using UnityEngine;

namespace Assets.Scripts.System.Application {
    internal class Command {
        public CommandHandler handler;

        public string[] paramCandidates;

        public bool multipleArgs;
    }
}
