/*
 * Shared static state of the active page flow: page names and their view models at matching
 * positions, plus index counters.
 */
using keymanagerV2win_ver2.ViewModels;
using System;
using System.Collections.Generic;

namespace keymanagerV2win_ver2.Modules
{
    public static class ApplicationPageIndex
    {
        public static int pageIndex;
        public static List<String> pageObject;
        public static List<ViewModelBase> contentViews;
        public static int showPageIndex = 1;
    }
}
