#!/bin/sh
# Stand-in for the help browser, a host program: under Mono, Help.ShowHelp starts the program
# that MONO_HELP_VIEWER names, with the page to show as its one argument. This prints that page,
# and appends it to the file that HELP_VIEWER_LOG names, where that is set, for a test to read.
echo "Help viewer: $1"
if [ -n "$HELP_VIEWER_LOG" ]; then
    echo "$1" >> "$HELP_VIEWER_LOG"
fi
