/*
 * Carries one ammonia component's abbreviation, physical state and pressure as read-only strings
 * that are set once through the constructor.
 */
namespace TalbeRia.PipeWizard.DataAccess.Entities
{
    public class AmmoniaComponentDTO
    {
        private readonly string _abbreviation;
        private readonly string _physicalState;
        private readonly string _pressure;

        /// <summary>
        /// Values are stored as passed, with no checks, so null stays null and the text is not
        /// parsed.
        /// </summary>
        public AmmoniaComponentDTO(
            string abbreviation,
            string physicalState,
            string pressure)
        {
            _abbreviation = abbreviation;
            _physicalState = physicalState;
            _pressure = pressure;
        }

        public string Abbreviation
        {
            get { return _abbreviation; }
        }

        public string PhysicalState
        {
            get { return _physicalState; }
        }

        public string Pressure
        {
            get { return _pressure; }
        }
    }
}
