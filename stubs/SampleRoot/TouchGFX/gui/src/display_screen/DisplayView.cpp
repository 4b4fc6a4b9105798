// Sample firmware root (stand-in): a second GUI screen with a string and a bool parameter.
#include <gui/display_screen/DisplayView.hpp>

REGISTER_APPLICATION(
    displayApp,
    "Display");

REGISTER_DESC_STRING(sampleThemeDescr,
    true,
    false,
    "Light",
    SVAL(Light, Light),
    SVAL(Dark, Dark));

REGISTER_PARAMETER(
    sampleTheme,
    "Theme",
    "Theme",
    "Display",
    PARAM_TYPE_STRING,
    0x8A1,
    20,
    false,
    sampleThemeDescr,
    0x01,
    1,
    sampleThemeSet,
    sampleThemeGet);

REGISTER_PARAMETER(
    sampleBeep,
    "Key Beep",
    "Beep",
    "Display",
    PARAM_TYPE_BOOL,
    0x8A0,
    1,
    false,
    sampleBeepDescr,
    0x01,
    2,
    sampleBeepSet,
    sampleBeepGet);
