/*
 * One report row of string fields, built by listParams for genrePdf.
 */
namespace Belsavia {

    class ReportContent
    {
        public string Date;
        public string T1;
        public string T2;
        public string D1;
        public string Alarm;
    }
}
